/*
 * Marks a class, struct or property with a column name and four flags (key, identity, increment,
 * mapped), fixed in the constructor and read back through methods. With no arguments the name is
 * empty, mapped is true and the other three are false.
 */
using System;
using System.ComponentModel.DataAnnotations;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property)]
public class Column : Attribute
{
    string name;
    bool key;
    bool Identity;
    bool Increment;
    bool Mapped;
    public Column(string name = "", bool isKey = false, bool isIdentity = false, bool isIncrement = false, bool isMapped = true)
    {
        this.name = name;
        this.key = isKey;
        this.Identity = isIdentity;
        this.Increment = isIncrement;
        this.Mapped = isMapped;
    }
    public string ColumnName()
    {
        return this.name;
    }
    public bool isKey()
    {
        return this.key;
    }
    public bool isIdentity()
    {
        return this.Identity;
    }
    public bool isIncrement()
    {
        return this.Increment;
    }
    public bool isMapped()
    {
        return this.Mapped;
    }
}
