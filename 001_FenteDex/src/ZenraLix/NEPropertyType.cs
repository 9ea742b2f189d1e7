/*
 * Property indices as the visual-property decoder names them. They are the same numbers as the
 * PROPERTY_* constants of PropertyTypes (the leaf indices of TVPNodeBase.BuildTree and the child
 * indices of an entity branch in DBRoot): the sheet property carries the entity's sheet id (low
 * 32 bits) and data-set index (high 32 bits), the target list carries the visual state whose
 * target slots are stored packed from index 19 on.
 */
namespace ZenraLix
{
    public enum NEPropertyType
    {
        Position = PropertyTypes.PROPERTY_POSITION,
        Orientation = PropertyTypes.PROPERTY_ORIENTATION,
        EntityUID = PropertyTypes.PROPERTY_SHEET,
        Behaviour = PropertyTypes.PROPERTY_BEHAVIOUR,
        NameStringID = PropertyTypes.PROPERTY_NAME_STRING_ID,
        TargetID = PropertyTypes.PROPERTY_TARGET_ID,
        DestPoss = PropertyTypes.PROPERTY_MOUSE_POS,
        A3DDestPosition = PropertyTypes.PROPERTY_MOUSE_POS,
        Mode = PropertyTypes.PROPERTY_MODE,
        UnitState = PropertyTypes.PROPERTY_OUTPOST_INFOS,
        VisualState = PropertyTypes.PROPERTY_TARGET_LIST,
        TargetSlotsMask = PropertyTypes.PROPERTY_TARGET_LIST_0,
    }
}
