/*
 * Localisation storage node tagged with the "Idle" sheet; it adds no members.
 */
using DallaVo.DataManagement;
using UnityEngine;

namespace Template
{
    [DataStorageNode.Sheet("Idle")]
    public class LocalisationIdle : LocalisationDataStorageNode
    {
    }
}
