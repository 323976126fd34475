/*
 * Keeps an ordered list of UiDataStorageNode entries and a set of disabled ones, and mirrors each
 * add and remove into the optional order object. Two dirty flags record changes. A consumer polls
 * AcquireModifiedList and AcquireModifiedDisableMap, which hand back the live collections and
 * reset their flag, so each change is reported once.
 */
using System.Collections.Generic;

namespace DallaVo.Ui {
    public class UiDataStorageNodeList : UiDataStorageNode {
        public UiDataStorageNode element;
        public UiDataStorageNodeListOrder order;

        /// <summary>
        /// Keeps insertion order, and a node added twice appears twice.
        /// </summary>
        private LinkedList<UiDataStorageNode> nodeList = new LinkedList<UiDataStorageNode>();
        /// <summary>
        /// Because this is a set, disabling an already disabled node leaves it unchanged and
        /// returns false.
        /// </summary>
        private HashSet<UiDataStorageNode> disabledNodeMap = new HashSet<UiDataStorageNode>();
        private bool dirty;
        private bool disabledDirty;

        public void AddNode( UiDataStorageNode node , bool disabled = false ) {
            nodeList.AddLast ( node );
            dirty = true;
            disabledDirty = true;

            if ( disabled ) DisableNode ( node );

            if ( order != null ) order.AddNode ( node );
        }

        public void RemoveNode ( UiDataStorageNode node ) {
            if ( order != null ) order.RemoveNode ( node );
            // Takes the node out of the disabled set first so it does not stay marked disabled;
            // disabledDirty changes only if it was disabled.
            EnableNode ( node );
            nodeList.Remove ( node );
            dirty = true;
        }

        public void RemoveAll () {
            if ( order != null ) {
                // Runs before Clear so order sees every node being dropped.
                foreach ( var node in nodeList ) {
                    order.RemoveNode ( node );
                }
            }

            nodeList.Clear ();
            dirty = true;
            disabledNodeMap.Clear ();
            disabledDirty = true;
        }

        public bool DisableNode ( UiDataStorageNode node ) {
            if ( disabledNodeMap.Add ( node ) ) {
                disabledDirty = true;
                return true;
            }
            else return false;
        }

        public bool EnableNode ( UiDataStorageNode node ) {
            if ( disabledNodeMap.Remove ( node ) ) {
                disabledDirty = true;
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Returns the internal list, not a copy; AddNode followed by two calls gives true, then
        /// false.
        /// </summary>
        public bool AcquireModifiedList ( out LinkedList<UiDataStorageNode> list ) {
            var ret = dirty;
            dirty = false;
            list = nodeList;
            return ret;
        }

        public bool AcquireModifiedDisableMap ( out HashSet<UiDataStorageNode> map ) {
            var ret = disabledDirty;
            disabledDirty = false;
            map = disabledNodeMap;
            return ret;
        }
    }
}
