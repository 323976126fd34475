using System.Collections.Generic;
using static DallaVo.DataManagement.DataStorage;
using System;

namespace DallaVo.Ui
{
    /// <summary>
    /// Many-to-one relationship between DataStorageNodes
    /// 
    /// Provides many functional definitions to one visual rectangle.
    /// Used to build components like 'button', or 'check mark toggle'.
    /// </summary>
    public class UiDataStorageNodeCell : UiDataStorageNode
    {
        public UiDataStorageNode[] components;

        [Obsolete("Use FindNode<>(matching) instead of FindNodes<>(matching)")]
        public List<TNode> FindNodes<TNode>(TNode matching) where TNode : UiDataStorageNode
        {
            List<TNode> nodeList = new List<TNode>();

            foreach(UiDataStorageNode node in components)
            {
                if (node is TNode)
                {
                    if(matching == null || node.Matches(matching))
                        nodeList.Add((TNode)node);
                }
            }
            
            return nodeList;
        }

        /// <summary>
        /// Returns all components of the type specified.
        /// </summary>
        /// <typeparam name="TNode">Component type</typeparam>
        /// <returns>A list of components</returns>
        public List<TNode> FindNodes<TNode>() where TNode : UiDataStorageNode
        {
            List<TNode> nodeList = new List<TNode>();

            foreach (UiDataStorageNode node in components)
            {
                if (node is TNode)
                {
                    nodeList.Add((TNode)node);
                }
            }

            return nodeList;
        }

        /// <summary>
        /// Finds the first node that matches the type and firstdatastoragenode's values.
        /// </summary>
        /// <typeparam name="TNode">Type to find</typeparam>
        /// <param name="matching">Matching values (must be the same type)</param>
        /// <returns>First matching type and values</returns>
        public TNode FindNode<TNode>(TNode matching) where TNode : UiDataStorageNode
        {
            if (matching == null)
            {
                throw new ArgumentException("matching must not be null - use FindNodes<> to return a list " +
                    "of all nodes of a given type");
            }

            foreach (UiDataStorageNode node in components)
            {
                if (node is TNode && node.Matches(matching))
                    return (TNode)node;
            }

            return null;
        }

        /// <summary>
        /// Finds the first component that matches the given type.
        /// </summary>
        /// <typeparam name="TNode">Component type</typeparam>
        /// <returns>The first component that matches the type</returns>
        public TNode FirstComponent<TNode>() where TNode : UiDataStorageNode
        {
            return (TNode)Array.Find<UiDataStorageNode>(components, item => (item is TNode));
        }

        /// <summary>
        /// First UiDataStorageNodeButton found.
        /// 
        /// Used to configure button behaviour.
        /// </summary>
        public UiDataStorageNodeButton FirstButton { get { return FirstComponent<UiDataStorageNodeButton>(); } }

        /// <summary>
        /// First UiDataStorageNodeText found.
        /// 
        /// Used to configure text behaviour.
        /// </summary>
        public UiDataStorageNodeText FirstText { get { return FirstComponent<UiDataStorageNodeText>(); } }

        /// <summary>
        /// First UiDataStorageNodeImage found.
        /// 
        /// Used to configure image behaviour.
        /// </summary>
        public UiDataStorageNodeImage FirstImage { get { return FirstComponent<UiDataStorageNodeImage>(); } }

        public override void OnAddNode(ref ReferenceMap referenceMap)
        {
            base.OnAddNode(ref referenceMap);

            for (int i = 0; i < components.Length; i++)
            {
                UiDataStorageNode sourceComponentNode = components[i];
                UiDataStorageNode remappedComponentNode = DataStorageAsset.AddNode(ref referenceMap,
                    sourceComponentNode.GetType(), sourceComponentNode, customIdentifier);
                referenceMap.AddMapping(sourceComponentNode, remappedComponentNode);
                components[i] = remappedComponentNode;
            }

            foreach (UiDataStorageNode remappedNode in referenceMap.RemappedNodes)
                remappedNode.RemapReferences(referenceMap);
        }

        public override void OnRemoveNode()
        {
            base.OnRemoveNode();

            foreach (UiDataStorageNode node in components)
                DataStorageAsset.RemoveNode(node.GetType(), node);
        }
    }
}
