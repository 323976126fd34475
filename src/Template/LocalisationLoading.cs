/*
 * Localisation storage node tagged with the "Loading" sheet; it adds no members.
 */
using DallaVo.DataManagement;
using UnityEngine;

namespace Template
{
    [DataStorageNode.Sheet("Loading")]
    public class LocalisationLoading : LocalisationDataStorageNode
    {
    }
}
