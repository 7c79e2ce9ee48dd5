/*
 * Checks the run scene's moving decorations, the boy's equipment sprites and the equipment file,
 * stepping the game with wait commands and reading transforms, colours and the written JSON. Run
 * taps Window and waits 3.2 s so RunObject is up. Decoration fetches a component under RunObject
 * by name. GrowthInASecond samples a value, waits one simulated second and returns the difference.
 */
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

public class DecorationTests
{
    /// <summary>A run of a player past the story: RunObject and its decorations are shown.</summary>
    static Session Run()
    {
        Session s = Session.PastTheStory();
        s.Do("tap Window", "wait 3.2");
        return s;
    }

    static T Decoration<T>(string name) where T : Component { return GameHost.Find("RunObject/" + name).GetComponent<T>(); }

    /// <summary>How much the value grows in a second of the run.</summary>
    static float GrowthInASecond(Session s, System.Func<float> value)
    {
        float before = value();
        s.Do("wait 1");
        return value() - before;
    }

    [Fact]
    public void ACloudDriftsAtAFifthOfItsSpeed_AndWrapsToTheOtherBound()
    {
        using (Session s = Run())
        {
            Transform cloud = Decoration<Transform>("Cloud");
            Assert.InRange(GrowthInASecond(s, () => cloud.localPosition.x), 0.19f, 0.21f);
            // Placed just past 10, the cloud must sit at the other bound, between -10 and -9.9,
            // after 0.1 s.
            cloud.localPosition = new Vector3(10.01f, 0, 0);
            s.Do("wait 0.1");
            Assert.InRange(cloud.localPosition.x, -10f, -9.9f);
        }
    }

    [Fact]
    public void ALightFadesBackAndForthAgainAndAgain_AndGoesThroughItsColoursInTurn()
    {
        using (Session s = Run())
        {
            LightFade light = Decoration<LightFade>("Light");
            int turns = 0;
            float low = 1, high = 0;
            bool faded = light.faded;
            // 600 steps of 0.0333 s cover about 20 s. In that time the faded flag must flip at
            // least six times and the alpha must go below 0.02 and above 0.98.
            for (int frame = 0; frame < 600; frame++)
            {
                s.Do("wait 0.0333");
                low = System.Math.Min(low, light.sprite.color.a);
                high = System.Math.Max(high, light.sprite.color.a);
                if (light.faded != faded) { turns++; faded = light.faded; }
            }
            Assert.True(turns >= 6, "turns: " + turns);
            Assert.True(low < 0.02f && high > 0.98f);
        }
        using (Session s = Session.PastTheStory())
        {
            LightFade light = Decoration<LightFade>("Light");
            // Set before tapping Window, so the run starts with these two colours; the second is
            // blue at half alpha.
            light.colors = new[] { Color.red, new Color(0, 0, 1, 0.5f) };
            s.Do("tap Window", "wait 3.2");
            int changes = 0;
            bool red = true;
            for (int frame = 0; frame < 300; frame++)
            {
                s.Do("wait 0.0333");
                Color c = light.sprite.color;
                // Reaching a colour counts only in turn: from red, it needs red above 0.98 with
                // blue below 0.02; then it needs blue high, red low and alpha under 0.52, matching
                // the second colour's half alpha.
                bool reached = red ? c.r > 0.98f && c.b < 0.02f : c.b > 0.98f && c.r < 0.02f && c.a < 0.52f;
                if (reached) { changes++; red = !red; }
            }
            Assert.True(changes >= 4, "colours reached: " + changes);
        }
    }

    [Fact]
    public void AWindmillTurnsByItsAmountPerSecond()
    {
        using (Session s = Run())
        {
            Transform mill = Decoration<Transform>("Windmill");
            // About 90 degrees of Z rotation per simulated second, as the stars' offset below must
            // grow by about 1.
            Assert.InRange(GrowthInASecond(s, () => mill.eulerAngles.z), 89f, 91f);
        }
    }

    [Fact]
    public void TheStarsScrollTheirTextureOffset()
    {
        using (Session s = Run())
        {
            Material stars = Decoration<Renderer>("Stars").materials[0];
            Assert.InRange(GrowthInASecond(s, () => stars.GetTextureOffset("_MainTex").x), 0.99f, 1.01f);
        }
    }

    [Fact]
    public void AnOwlFacesItsTarget_AndTheMoonFacesTheCameraAboutTheVerticalAxis()
    {
        using (Session s = Run())
        {
            Transform owl = Decoration<Transform>("Owl"), moon = Decoration<Transform>("Moon");
            PlayerScript.instance.transform.position = new Vector3(3, 3, 0);
            s.Do("wait 0.1");
            Vector3 to = PlayerScript.instance.transform.position - owl.position;
            Assert.Equal(90f, owl.eulerAngles.y, 1);
            // The owl must turn 90 degrees about Y and tip about X by minus the angle, in degrees,
            // of the line from it to the boy at (3, 3, 0), to one decimal place.
            Assert.Equal(-Mathf.Atan2(to.y, to.x) * Mathf.Rad2Deg, owl.eulerAngles.x, 1);
            Assert.Equal((0f, Mathf.Atan2(-5, -10) * Mathf.Rad2Deg), (moon.eulerAngles.x, moon.eulerAngles.y));
        }
    }

    [Fact]
    public void TheSunGoesAfterItsWait_OrAtOnceWhenAsked()
    {
        using (Session s = Run())
        {
            DestroySun sun = Decoration<DestroySun>("Sun");
            // The untouched copy shows the timed path: still there after 19.2 s, gone after 20.2
            // s. The original, asked with DestroySelf, is gone within 0.1 s. The == null checks
            // rely on a destroyed object comparing equal to null, as in Unity.
            DestroySun copy = Object.Instantiate(sun);
            s.Do("wait 0.1");
            sun.DestroySelf();
            s.Do("wait 0.1");
            Assert.True(sun == null);
            s.Do("wait 19");
            Assert.False(copy == null);
            s.Do("wait 1");
            Assert.True(copy == null);
        }
    }

    [Fact]
    public void EachSpriteUnderTheBoyIsRegisteredHidden_AndWearingAPieceShowsItsSpritesAndHidesTheLastOnes()
    {
        using (Session s = Session.PastTheStory())
        {
            GameObject compass = GameHost.Find("Boy/compass_sprite"), hand = GameHost.Find("Boy/hand_sprite");
            Assert.Same(compass, WeaponSprite.sprites["compass"].Single());
            // Before any piece is worn, only the hand and nothing sprites are active among the
            // Boy's children, HPCircle aside.
            Assert.Equal(new[] { "hand_sprite", "nothing_sprite" }, PlayerScript.instance.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.name != "HPCircle").Select(t => t.name));
            Session.Player.Weaponlist.getWeapon("compass").Equip();
            Assert.True(compass.activeSelf);
            Assert.False(hand.activeSelf);
            // Destroying the sprite empties its registry entry after a frame.
            Object.Destroy(compass);
            s.Do("wait 0.1");
            Assert.Empty(WeaponSprite.sprites["compass"]);
        }
    }

    [Fact]
    public void TheEquipmentListsAreWrittenToTheEquipmentFile()
    {
        using (Session s = Session.PastTheStory())
        {
            // ToJSON writes Equipments.json under the game path, which must list nine weapons with
            // hand first and Star Pajamas as the seventh body.
            Session.Player.Weaponlist.ToJSON();
            string file = GameFunction.getPath("Equipment/Equipments.json");
            JsonElement lists = JsonDocument.Parse(File.ReadAllText(file)).RootElement;
            Assert.Equal(9, lists.GetProperty("Weapons").GetArrayLength());
            Assert.Equal("hand", lists.GetProperty("Weapons")[0].GetProperty("Code").GetString());
            Assert.Equal("Star Pajamas", lists.GetProperty("Bodys")[6].GetProperty("Name").GetString());
        }
    }
}
