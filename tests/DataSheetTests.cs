/*
 * Writes CSV text to a file in a fresh world folder, reads it into nodes with GameData, and wraps
 * the nodes in a MetaDataStorage. The test then checks GetSingleDataStorage against one, two and
 * zero data rows. The header names the seven columns of the globals sheet, and each row under it
 * holds seven values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DallaVo.DataManagement;
using Host;
using Template;
using Xunit;

namespace Tests
{
    /// <summary>Data sheets read into a MetaDataStorage as the start ships them: a single-row sheet checked.</summary>
    public class DataSheetTests
    {
        private static List<DataStorageNode> Sheet(Type type, string csv)
        {
            // The path World.Fresh returns is used as the folder, and the file is named after the
            // type.
            string file = Path.Combine(World.Fresh(), type.Name + ".csv");
            File.WriteAllText(file, csv);
            return GameData.Read(type, file);
        }

        private static MetaDataStorage Storage(List<DataStorageNode> nodes)
        {
            return (MetaDataStorage)GameData.Storage(typeof(MetaDataStorage), "data_test", GameData.Asset<MetaDataStorageAsset>(nodes));
        }

        private const string GlobalsHeader = "Cycle Time,Minimum Offline Time,Maximum Offline Time,Offline Advert Multiplier,Level Up Advert Multiplier,Initial Currency,Minimum Opportunity Lockout\n";

        [Fact]
        public void ASingleRowSheetMustHoldExactlyOneRow()
        {
            List<DataStorageNode> one = Sheet(typeof(MetaDataStorageIdleGlobals), GlobalsHeader + "1,10,3600,3,2,50,20\n");
            // With one row, the single storage returned is the very node that was read.
            Assert.Same(one[0], Storage(one).GetSingleDataStorage<MetaDataStorageIdleGlobals>());

            var repeated = Storage(Sheet(typeof(MetaDataStorageIdleGlobals), GlobalsHeader + "1,10,3600,3,2,50,20\n2,10,60,3,2,50,20\n"));
            // Two rows, or a header with no rows, both make it throw InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => repeated.GetSingleDataStorage<MetaDataStorageIdleGlobals>());

            var missing = Storage(Sheet(typeof(MetaDataStorageIdleGlobals), GlobalsHeader));
            Assert.Throws<InvalidOperationException>(() => missing.GetSingleDataStorage<MetaDataStorageIdleGlobals>());
        }
    }
}
