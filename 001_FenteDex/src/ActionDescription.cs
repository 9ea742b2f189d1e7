/*
 * Marks a panel action value with the text that describes it.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public class ActionDescription : Attribute
{
    public string mDescription;

    public ActionDescription(string description)
    {
        mDescription = description;
    }
}
