/*
 * Seeds a save with six kinds of held items and five counters, opens the inventory on the map, and
 * checks the printed screens before, during and after hovering one slot.
 */
using Xunit;
using static Game.Tests.Saves;

namespace Game.Tests
{
    public class InventoryTests
    {
        [Fact]
        public void TheInventoryListsTheHeldItemsWithHoverPopupsAndTheCounters()
        {
            using (GameRun run = UserWithSave(u =>
            {
                u.InventoryItems[GameData.ItemType.coal] = 2;
                u.InventoryItems[GameData.ItemType.rope] = 3;
                u.InventoryItems[GameData.ItemType.necklace] = 1;
                u.InventoryItems[GameData.ItemType.Dynamite] = 4;
                u.InventoryItems[GameData.ItemType.silver_treasure_chest_key] = 2;
                u.InventoryItems[GameData.ItemType.gold_treasure_chest_key] = 1;
                u.RoyalCommendation = 3;
                u.Stars = 7;
                u.Badges = 1;
                u.Feathers = 6;
                u.SlotTokens = 4;
            }))
            {
                string output = OnMap(run, "click ButtonInventory", "wait 1", "screen inventory", "hover InventorySlot#2", "wait 1", "screen SlotsContainer",
                    "leave InventorySlot#2", "wait 1", "screen SlotsContainer");
                // Each counter shows the value seeded above, the silver and gold keys included.
                Assert.Contains("SCommodations\n      Text \"3\"\n    SStars\n      Text \"7\"\n    SBadges\n      Text \"1\"\n    SSilverKeys\n      Text \"2\"\n"
                    + "    SGoldKeys\n      Text \"1\"\n    SPhoenixFeathers\n      Text \"6\"\n    STokens\n      Text \"4\"\n", output);
                // Only coal, rope and necklace get slots; the "\n>" after the necklace shows that
                // the next command follows, so dynamite and the keys have no slot here.
                Assert.Contains("  SlotsContainer\n    InventorySlot\n      Icon image coal.png\n      Text \"2\"\n    InventorySlot\n      Icon image rope.png\n      Text \"3\"\n"
                    + "    InventorySlot\n      Icon image necklace.png\n      Text \"1\"\n>", output);
                // Hovering InventorySlot#2 opens the rope's popup after the slot list.
                Assert.Contains("necklace.png\n    Text \"1\"\n  InventoryPopupPrefab(Clone)\n    AText \"Rope\"\n", output);
                // After leaving, the last screen ends at the necklace slot before the save log
                // line, so the popup is gone.
                Assert.EndsWith("necklace.png\n    Text \"1\"\n", output.Substring(0, output.IndexOf("TrySaveGameToDisk", output.LastIndexOf("> screen"))));
                // With three slots, no right arrow shows.
                Assert.DoesNotContain("InventoryButtonRight", output);
                Assert.DoesNotContain("Exception", output);
            }
        }
    }
}
