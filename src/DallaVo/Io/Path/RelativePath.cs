/*
 * Relative path that always uses '/' as its separator, whatever the platform.
 */
using System.IO;

namespace DallaVo.Io.Path
{
	public class RelativePath : BaseRelativePath< RelativePath > 
	{
		private const char platformDirectorySeparator = '/';

		public RelativePath( string pathString ) :
			base( platformDirectorySeparator, pathString )
		{
		}

		/// <summary>
		/// Joins the given names with '/', so ("a", "b") gives a/b; a single string argument
		/// selects the string constructor instead.
		/// </summary>
		public RelativePath( params string[] directories ) :
			base( platformDirectorySeparator, CombineDirectories( platformDirectorySeparator, directories ) )
		{
		}

		protected override RelativePath CreatePathFromString( string pathString )
		{
			return new RelativePath( pathString );
		}

		public RelativePath Append( RelativePath pathToAppend )
		{
			return new RelativePath( CombinePathStrings( pathToAppend ) );
		}
	}
}
