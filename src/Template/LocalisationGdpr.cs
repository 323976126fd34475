/*
 * Localisation storage node tagged with the "GDPR" sheet; it adds no members.
 */
using DallaVo.DataManagement;
using UnityEngine;

namespace Template
{
    [DataStorageNode.Sheet("GDPR")]
    public class LocalisationGdpr : LocalisationDataStorageNode
    {
    }
}
