/*
 * Attribute pairing an autoCondition with an autoTypes value, both set in the constructor and
 * returned by AutoCondition() and Type().
 */
using System;
using SELMELIN.Data;

public class autoAssign : Attribute
{
    private autoCondition autoassign;
    private autoTypes assigntype;
    public autoAssign(autoCondition assign, autoTypes type)
    {
        autoassign = assign;
        assigntype = type;
    }
    public autoCondition AutoCondition()
    {
        return this.autoassign;
    }
    public autoTypes Type()
    {
        return this.assigntype;
    }
}
