/*
 * Defines the abstract base for entries held in a DataStorageAsset, plus attributes that tag node
 * classes and fields with source details: sheet names, columns, column ranges, grouping columns,
 * select conditions and queries. The attributes only store their constructor arguments in readonly
 * fields. Those deriving from SourceAttribute form one family, while PrefixAttribute,
 * PreserveCaseAttribute and SingleElementAttribute derive directly from System.Attribute.
 */
using System;
using UnityEngine;

namespace DallaVo.DataManagement
{
  public class DataStorageNodeIdentifierAttribute : UnityEngine.PropertyAttribute
  {
  }
  public abstract class DataStorageNode : UnityScriptableObject
  {
    [SerialiseIgnore]
    public abstract string StorageIdentifier { get; }

    public virtual bool NicifyDisplayName { get { return false; } }

    [SerialiseIgnore]
    [HideInInspector]
    public DataStorageAsset asset;

    /// <summary>
    /// Receives the node's index and the whole array it sits in, so a name can depend on the node's
    /// position.
    /// </summary>
    public abstract string GetDisplayName(int index, DataStorageNode[] nodeList);
    /// <summary>
    /// Forwarding lets the owning asset raise editorNodeChanged for its listeners when Unity
    /// validates an edited node.
    /// </summary>
    protected virtual void OnValidate()
    {
      asset.OnEditorNodeChanged(this);
    }

    //  Attributes
    //  ==========
    public class SourceAttribute : System.Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class SheetAttribute : SourceAttribute
    {
      public readonly string Name;

      public SheetAttribute(string sheetName)
      {
        Name = sheetName;
      }
    }

    /// <summary>
    /// Condition is required; Query is null when omitted.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class SheetConditionAttribute : SheetAttribute
    {
      public readonly string Condition, Query;

      public SheetConditionAttribute(string sheetName, string selectCondition, string groupOrderQuery = null)
        : base(sheetName)
      {
        Condition = selectCondition;
        Query = groupOrderQuery;
      }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class ColumnRangeAttribute : SourceAttribute
    {
      public readonly string StartColumn, EndColumn;

      public ColumnRangeAttribute(string startColumnId = null, string endColumnId = null)
      {
        StartColumn = startColumnId;
        EndColumn = endColumnId;
      }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class SheetGroupAttribute : SheetAttribute
    {
      public readonly string Column;
      public readonly string SecondaryColumn;

      public SheetGroupAttribute(string sheetName, string groupColumnName, string secondaryColumnName)
        : base(sheetName)
      {
        Column = groupColumnName;
        SecondaryColumn = secondaryColumnName;
      }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ColumnAttribute : SourceAttribute
    {
      public readonly string Column;

      public ColumnAttribute(string columnId)
      {
        Column = columnId;
      }
    }
    [AttributeUsage(AttributeTargets.Field)]
    public class PrefixAttribute : System.Attribute
    {
      public readonly string Prefix;
      public PrefixAttribute(string valuePrefix)
      {
        Prefix = valuePrefix;
      }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class PreserveCaseAttribute : System.Attribute
    {
    }
    [AttributeUsage(AttributeTargets.Field)]
    public class ColumnNameAttribute : SourceAttribute
    {
    }
    [AttributeUsage(AttributeTargets.Field)]
    public class ColumnValueAttribute : SourceAttribute
    {

    }
    /// <summary>
    /// Unlike ColumnAttribute it also names a sheet; the condition is optional and null by default.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SelectColumnAttribute : SourceAttribute
    {
      public readonly string Sheet;
      public readonly string Column;
      public readonly string Condition;

      public SelectColumnAttribute(string sheetName, string columnId, string selectCondition = null)
      {
        Sheet = sheetName;
        Column = columnId;
        Condition = selectCondition;
      }
    }
    /// <summary>
    /// Same fields as SelectColumnAttribute, but the condition is mandatory.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class QueryAttribute : SourceAttribute
    {
      public readonly string Sheet;
      public readonly string Column;
      public readonly string Condition;

      public QueryAttribute(string sheetName, string columnId, string selectCondition)
      {
        Sheet = sheetName;
        Column = columnId;
        Condition = selectCondition;
      }
    }

    /// <summary>
    /// No AttributeUsage is given, so it may be applied to any target, as with SourceAttribute.
    /// </summary>
    public class SingleElementAttribute : System.Attribute
    {
    }
  }
}
