/*
 * Tests the parent zone behind the age gate: its tab buttons, the language and region settings and
 * what they change in menu texts and number voices, the music volume, the store links, and a
 * language whose digits the basket cards lack. Each test boots the game, then enters through
 * OnTheParentZone's path, OpenParentZone. Saved settings are checked by relaunching while logged
 * exceptions are collected. Store links are checked through the URLs that Application records as
 * opened.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.BigNumbers.App;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Localization;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class G15_ParentZoneTests
    {
        const string Zone = "ParentsZone", Settings = "ParentsZone/Onglet1", Buy = "ParentsZone/Onglet2", Gate = "AgeGate/Root";

        /// <summary>
        /// Reads a TextMesh, the component these labels use, unlike Account.Text, which reads a UI
        /// Text.
        /// </summary>
        static string Text(string path) => GameObject.Find(path).GetComponent<TextMesh>().text;

        // Through the parents bubble and the age gate into the parent zone.
        static void OpenParentZone()
        {
            Game.Touch("MenuBubble/BubbleParents");
            Game.PassAgeGate();
            Assert.True(Account.Shows(Settings));
        }

        // The clip that the number voices say a number with.
        static string Voice(int number) =>
            ProfileContextManager.Instance.NumberSentenceToSpeechPlayer.Decomposer.DecomposeSentenceIntoNumberInfos(new List<string> { number.ToString() }).Single().Path;

        [Fact]
        public void G15_ParentZone_ItsTabsSwitchPages_AndALanguageChangesTheMenusTexts()
        {
            Game.Boot();
            OpenParentZone();
            // The French button is labelled in French before any language is chosen.
            Assert.Equal("Français", Text(Settings + "/French"));

            // After French is chosen and the zone closed, the gate's title is in French when the
            // gate is reopened.
            Game.Touch(Settings + "/French", 10);
            Game.Touch(Zone + "/Close");
            Game.Touch("MenuBubble/BubbleParents");
            Assert.Equal("Réservé aux parents", Text(Gate + "/Title"));
            Game.PassAgeGate();
            Assert.True(Account.Shows(Settings));

            // bouton2 shows the buy page and hides the settings; bouton1 switches back.
            Game.Touch(Zone + "/bouton2", 10);
            Assert.True(Account.Shows(Buy));
            Assert.False(Account.Shows(Settings));
            Game.Touch(Zone + "/bouton1", 10);
            Assert.True(Account.Shows(Settings));
            Assert.False(Account.Shows(Buy));
        }

        [Fact]
        public void G15_ParentZone_TheLanguageAndRegionChangeTheNumberVoices_TheyAndTheMusicVolumeAreSaved()
        {
            Game.Boot();
            OpenParentZone();
            Game.Touch(Settings + "/French", 10);
            Assert.Equal("Sound/Numbers/fr/BASE/75", Voice(75));
            // The Belgium region keeps French but moves 75 to its Belgian clip.
            Game.Touch(Settings + "/Belgium", 10);
            Assert.Equal("Sound/Numbers/fr/BASE/75 B", Voice(75));
            // Dragging the music knob onto the English button brings the volume down to 0.
            Game.Drag(Settings + "/Music/Knob", Settings + "/English", 10);
            Assert.Equal(0f, ProfileContextManager.Instance.AppPrefManager.musicVolume);

            var errors = new List<string>();
            // Exceptions logged during the relaunch are collected, and none may occur while the
            // saved settings load.
            Application.LogCallback keep = (message, stackTrace, type) => { if (type == LogType.Exception) errors.Add(message); };
            Application.logMessageReceived += keep;
            Treasure.Relaunch();
            Application.logMessageReceived -= keep;
            Assert.Empty(errors);
            AppPrefManager prefs = ProfileContextManager.Instance.AppPrefManager;
            Assert.Equal((TextManager.Language.French, TextManager.SubLanguage.Belgium, 0f), (prefs.CurrentLanguage, prefs.CurrentSubLanguage, prefs.musicVolume));
            Assert.Equal("Sound/Numbers/fr/BASE/75 B", Voice(75));
            // Playing 75 must speak the Belgian clip.
            ProfileContextManager.Instance.NumberSentenceToSpeechPlayer.PlayNumber(75);
            Host.RunFrames(5);
            Assert.Contains("75 B", Treasure.Spoken());
        }
        [Fact]
        public void G15_ParentZone_RateOpensThisAppsStorePage_BuyAnotherAppOpensItsPageOnlyBehindTheAgeGate()
        {
            Game.Boot();
            OpenParentZone();
            // Rate opens this app's store page and nothing else.
            Game.Touch(Settings + "/RateApp", 10);
            Assert.Equal(new[] { "https://play.google.com/store/apps/details?id=com.talrelin.bignumbers" }, Application.OpenedUrls);

            Game.Touch(Zone + "/bouton2", 10);
            // This app is not offered on the buy page, and buying another app shows the age gate
            // first.
            Assert.False(Account.Shows(Buy + "/BigNumbers/Buy"));
            Game.Touch(Buy + "/Read/Buy");
            Assert.True(Account.Shows(Gate));
            Game.Touch(Gate + "/Close", 10);
            // A second tap after closing the gate still opens no page. The other app's page opens
            // only once the gate is passed, which makes two URLs.
            Game.Touch(Buy + "/Read/Buy");
            Assert.Single(Application.OpenedUrls);

            Game.PassAgeGate();
            Assert.Equal("https://play.google.com/store/apps/details?id=com.ralvania.read", Application.OpenedUrls[^1]);
            Assert.Equal(2, Application.OpenedUrls.Count);
        }
        [Fact]
        public void G15_ParentZone_ALanguageWithoutDigitsOfItsOwn_ShowsTheBasketsCardsWithTheDefaultDigits()
        {
            Game.Boot();
            OpenParentZone();
            Game.Touch(Settings + "/Finnish", 10);
            Game.Touch(Zone + "/Close");
            Treasure.Enter();
            // Two fish are added to the basket's counter, which is made visible so it can be
            // touched.
            BkCounterMgr.Inst.GetCounter(Model.Fish).AddNbUnknown(2, 0);
            BkCounterMgr.Inst.SetCounterVisible(Model.Fish, true);
            Host.RunFrames(5);

            // Touching the counter must log no exception and must show the basket's card view with
            // the sprite for 2.
            var errors = new List<string>();
            Application.LogCallback keep = (message, stackTrace, type) => { if (type == LogType.Exception) errors.Add(message); };
            Application.logMessageReceived += keep;
            Game.Touch(BkCounterMgr.Inst.GetCounter(Model.Fish).gameObject, 100);
            Application.logMessageReceived -= keep;
            Assert.Empty(errors);
            Assert.Equal(BkBasket.VisuMode.ShowCard, BkBasket.Inst.GetVisuMode());
            Assert.NotNull(GameObject.Find("Sprite_2"));
        }
    }
}
