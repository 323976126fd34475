/*
 * Spawns the SDK prefab once in Awake, then destroys its own host object so that only the spawned
 * instance remains.
 */
using UnityEngine;

namespace Template.VoodooHelper
{
    public class VoodooSauceLoader : MonoBehaviour
    {
        [SerializeField]
        private GameObject voodooSaucePrefab;
        
        private void Awake()
        {
            // Spawn voodoo sauce master script.
            Instantiate(voodooSaucePrefab);
            
            // Destroy the dummy gameobject.
            Destroy(gameObject);
        }
    }
}
