/*
 * Marks an atom type with its description, the type of its parameter and the parameter's count
 * or limit value.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public class AtomDescription : Attribute
{
    public string mDescription;
    public Type mParamType;
    public object mParamValue;

    public AtomDescription(string description, Type paramType, object paramValue)
    {
        mDescription = description;
        mParamType = paramType;
        mParamValue = paramValue;
    }
}
