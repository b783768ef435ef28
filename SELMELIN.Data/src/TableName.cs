/*
 * Attribute carrying a table name and whether updates, inserts and deletes are allowed; all three
 * flags default to true and the name to empty, and each value is read back through its method.
 */
using System;
using System.Linq.Expressions;

public class TableName : Attribute
{
    string name;
    bool updatable;
    bool insertable;
    bool deletable;
    public TableName(string name = "", bool CanUpdate = true, bool CanInsert = true, bool CanDelete = true)
    {
        this.name = name;
        this.updatable = CanUpdate;
        this.insertable = CanInsert;
        this.deletable = CanDelete;
    }
    public string GetTableName()
    {
        return this.name;
    }
    public bool CanUpdate()
    {
        return this.updatable;
    }
    public bool CanInsert()
    {
        return this.insertable;
    }
    public bool CanDelete()
    {
        return this.deletable;
    }
}
