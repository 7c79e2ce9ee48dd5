/*
 * Checks game rules directly on GameFunction and on the WeaponList from Scene.Equipment, with no
 * run played: levelling from experience, Roman numerals and the ways of picking a weapon.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests
{
    [Fact]
    public void Experience_RaisesTheLevelOnceOrTwice_AndUnlocksOneRunLevelEach()
    {
        EngineHost.Reset();
        GameFunction player = new GameObject("GAME", typeof(GameFunction)).GetComponent<GameFunction>();

        // ExpNow is a running total: 19 points leave level 1, and the 20th gives level 2 with the
        // next step at 60.
        player.addExp(19);
        Assert.Equal((1, 0), (player.Level, player.unlockedLevel));

        player.addExp(1);
        Assert.Equal((2, 60, 1), (player.Level, player.ExpNext, player.unlockedLevel));

        // 100 more makes a total of 120, which passes 60 and meets 120, so one call gives two
        // levels and two run unlocks.
        player.addExp(100);
        Assert.Equal((4, 120, 200, 3), (player.Level, player.ExpNow, player.ExpNext, player.unlockedLevel));
    }

    [Fact]
    public void RomanNumerals()
    {
        // Covers the subtractive pairs 4, 9 and 40, and 1994 as M, CM, XC and IV.
        Assert.Equal(new[] { "I", "III", "IV", "V", "IX", "XIV", "XL", "MCMXCIV" },
            new[] { 1, 3, 4, 5, 9, 14, 40, 1994 }.Select(GameFunction.ToRoman));
    }

    [Fact]
    public void GetWeapon_ByCode_GivesACopy_AndNothingForAnUnknownCode()
    {
        WeaponList list = Scene.Equipment();

        WeaponScript pencil = list.getWeapon("student");
        Assert.Equal(("Pencil", "Weapon", 10), (pencil.Name, pencil.Part, pencil.Atk));
        // The result is a copy, not the list's own entry.
        Assert.NotSame(list.Weapons[1], pencil);
        Assert.Equal("Teddy", list.getWeapon("teddy").Name);
        Assert.Equal(("Dream Wand", "Star Pajamas"), (list.getWeapon("wand").Name, list.getWeapon("starpj").Name));
        // An unknown code gives a weapon with no Code rather than null, since the test reads its
        // Code.
        Assert.Null(list.getWeapon("no such code").Code);
    }

    [Fact]
    public void GetWeapon_ByRarityAndPart_KeepsToBoth_AndWithoutAPartLeavesTheFirstEntriesOut()
    {
        WeaponList list = Scene.Equipment();
        // Seeding makes the draws repeat from run to run.
        Random.InitState(7);
        for (int i = 0; i < 200; i++)
        {
            // The lower-case "body" still matches Part "Body".
            WeaponScript body = list.getWeapon(2, "body");
            Assert.Equal((2, "Body"), (body.Rarity, body.Part));
            WeaponScript any = list.getWeapon(1, string.Empty);
            Assert.Equal(1, any.Rarity);
            // An empty part allows any part, but never the hand or nothing entries.
            Assert.DoesNotContain(any.Code, new[] { "hand", "nothing" });
        }
    }

    [Fact]
    public void RandomWeaponByRarity_NeverGivesLessThanTheMinimum()
    {
        WeaponList list = Scene.Equipment();
        Random.InitState(11);
        for (int i = 0; i < 100; i++)
            Assert.True(list.RandomWeaponByRarity(4).Rarity >= 4);
    }
}
