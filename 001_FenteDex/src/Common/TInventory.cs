/*
 * Inventories and inventory views of the player, as grid types of UIInventoryIndex.
 * The first five follow the server's inventory ids (InventoryCategoryForCharacter.TInventoryId),
 * since ITEM:SWAP sends them as they are. The *_Bag work-bag views are index lists into the bag
 * (":INDEX_IN_BAG" leaves); InventoryManagerEx stores its views under the short names, which are
 * the same values. Every value stays below 27 (InventoryManagerEx's view table) and below 32
 * (GameItem.BindView keeps one bit per view).
 */
namespace Common
{
    public enum TInventory
    {
        Handling = 0,
        Equipment,
        Bag,
        Mission_Bag,
        Temporary,
        Combine_Bag,
        Vitalize_Bag,
        Enchant_Bag,
        Evaluate_Bag,
        Disintegrate_Bag,
        Legacy_Bag,
        Gem_Bag,
        DesignerList,
        SkillList,
        ShortcutList,
        MaxPetAnimal,
        NUM_ALL_INVENTORY,
        Null,

        Hand = Handling,
        Equip = Equipment,
        Combine = Combine_Bag,
        Vitalize = Vitalize_Bag,
        Enchant = Enchant_Bag,
        Evaluate = Evaluate_Bag,
        Disintegrate = Disintegrate_Bag,
        Legacy = Legacy_Bag,
        Gem = Gem_Bag,
        Designer = DesignerList,
    }
}
