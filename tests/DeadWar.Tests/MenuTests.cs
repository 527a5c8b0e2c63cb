/*
 * Drives the front-end screens of the game, starting each test at the main menu. Tests move the
 * selection with Down, Left and Right, confirm with Enter and then check the top screen's type,
 * the text of named entity fields, audio state and the settings file. The storage tests write
 * settings with one set of values, change them in memory and read them back to show that the
 * file's values return. Tests that unlock a chapter, switch paid mode, change the player key or
 * turn sound effects off set them back at the end so later tests in the collection start from the
 * trial setup.
 */
using System.IO;
using _Core;
using _Game;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DeadWar.Tests
{
    [Collection("Game")]
    public class MenuTests
    {
        GameFixture fixture;

        /// <summary>
        /// Every test opens the main menu first, so each Down count starts from the first entry,
        /// NEW GAME.
        /// </summary>
        public MenuTests(GameFixture _fixture)
        {
            fixture = _fixture;
            fixture.MainMenu();
        }

        GameScreen Top
        {
            get { return fixture.Game.ActiveScreen(); }
        }

        /// <summary>
        /// Finds the Entity stored in the named field of the top screen and returns its text.
        /// </summary>
        string Text(string field)
        {
            return GameFixture.Field<Entity>(Top, field).GetText();
        }

        [Fact]
        public void OptionsChangeTheirSettingsAndTextsAndAreSavedOnLeaving()
        {
            AudioManager audio = fixture.Game.AudioManager;
            // Starting the volume at 0.9 means the first Enter on SOUND VOLUME shows 10 and the
            // second wraps it to 0.
            audio.SoundVolume = 0.9f;
            bool tutorial = fixture.Game.Tutorial;
            // Two steps down from NEW GAME reach OPTIONS.
            fixture.Down(2);
            fixture.Press(Keys.Enter);
            Assert.IsType<DwOptionsScreen>(Top);

            // BACK, BUY FULL GAME, DIFFICULTY, TUTORIAL, VIBRATION, SOUND, SOUND VOLUME
            fixture.Down(3);
            fixture.Press(Keys.Enter);
            Assert.Equal(!tutorial, fixture.Game.Tutorial);
            Assert.Equal(fixture.Game.Tutorial ? "TUTORIAL: ON" : "TUTORIAL: OFF", Text("entityTutorial"));

            // Three more steps, past VIBRATION and SOUND, reach SOUND VOLUME.
            fixture.Down(3);
            fixture.Press(Keys.Enter);
            Assert.Equal("SOUND VOLUME: 10", Text("entitySoundEffectsVolume"));
            fixture.Press(Keys.Enter);
            Assert.Equal("SOUND VOLUME: 0", Text("entitySoundEffectsVolume"));
            Assert.Equal(0, audio.SoundVolume);

            // Leaving the options screen saves the settings; two frames let the main menu become
            // the top screen again.
            fixture.Press(Keys.Escape);
            fixture.Frames(2);
            Assert.IsType<DwMainMenuScreen>(Top);

            // The saved file is read line by line. The first line must be 3 and the sixth line
            // must hold the tutorial flag as 1 or 0.
            string[] lines = File.ReadAllLines(Storage.FileName("DeadWar"));
            Assert.Equal("3", lines[0]);
            Assert.Equal(fixture.Game.Tutorial ? "1" : "0", lines[5]);
            Assert.Equal("0", lines[lines.Length - 2]);
        }

        [Fact]
        public void SaveGivesBackEverySettingChapterAndAchievement()
        {
            DwGame game = fixture.Game;
            game.Difficulty = Difficulty.Hard;
            game.Vibration = true;
            game.AudioManager.VoiceEnabled = false;
            game.AudioManager.MusicVolume = 0.3f;
            game.ChapterManager[1].unlocked = true;
            game.AchievementManager.UpdateAchievementProgress(AchievementType.completedChapter1);
            game.AchievementManager.UpdateAchievementProgress(AchievementType.killedZombiesLevel1);
            // Saves the values set above; everything after this changes them only in memory.
            game.Storage.Write(new DwStorage(), game.storageContainerName());

            game.Difficulty = Difficulty.Easy;
            game.Vibration = false;
            game.AudioManager.VoiceEnabled = true;
            game.AudioManager.MusicVolume = 1;
            game.ChapterManager[1].unlocked = false;
            // This second kill update comes after the save, so reading back must undo it.
            game.AchievementManager.UpdateAchievementProgress(AchievementType.killedZombiesLevel1);
            DwStorage storage = new DwStorage();
            // Reading must restore every saved value. Chapter 2 is unlocked again, giving two
            // chapters, only the first achievement is unlocked, and the eighth award shows 49
            // remaining from the single kill update saved before the write.
            game.Storage.Read(storage, game.storageContainerName());

            Assert.True(storage.done);
            Assert.True(game.Storage.FoundSaveFile());
            Assert.Equal(Difficulty.Hard, game.Difficulty);
            Assert.True(game.Vibration);
            Assert.False(game.AudioManager.VoiceEnabled);
            Assert.Equal(0.3f, game.AudioManager.MusicVolume);
            Assert.Equal(2, game.ChapterManager.NumUnlockedChapters());
            Assert.False(game.AchievementManager.GetFromIndex(0).Locked);
            Assert.True(game.AchievementManager.GetFromIndex(1).Locked);
            Assert.Equal(49, game.AchievementManager.GetFromIndex(7).ProgressRemaining);

            // Locks chapter 2 again so other tests still see a trial with one chapter.
            game.ChapterManager[1].unlocked = false;
        }

        [Fact]
        public void NoSaveFileIsFoundAndVersionOneFileKeepsTheVolumes()
        {
            DwGame game = fixture.Game;
            // Reading a container name that was never written must report that no save file was
            // found.
            game.Storage.Read(new DwStorage(), "NoSuchGame");
            Assert.False(game.Storage.FoundSaveFile());

            game.AudioManager.SoundVolume = 0.5f;
            string file = Storage.FileName("Version1");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Writes a settings file in the older layout, with 1 as its first line.
            File.WriteAllLines(file, new[] { "1", "1", "0", "1", "2", "0", "0", "7", "1", "0", "0", "0", "0", "0", "0", "0", "1" });
            // The read must report version 1, apply its sound-effects and difficulty lines, and
            // keep the 0.5 sound volume already set, because the older layout is treated as having
            // no volume lines.
            game.Storage.Read(new DwStorage(), "Version1");
            Assert.Equal(1, Storage.fileVersionIn);
            Assert.False(game.AudioManager.SoundEffectsEnabled);
            Assert.Equal(Difficulty.Hard, game.Difficulty);
            Assert.Equal(0.5f, game.AudioManager.SoundVolume);
            // Sound effects are switched back on for the tests that follow.
            game.AudioManager.SoundEffectsEnabled = true;
        }

        [Fact]
        public void HelpPagesGoRound()
        {
            // Four steps down reach the help entry.
            fixture.Down(4);
            fixture.Press(Keys.Enter);
            Assert.IsType<DwHelpScreen>(Top);
            Assert.Equal("NEXT PAGE (1/4)", Text("entityNextPageButton").Trim());
            // Each A press turns one page. The label counts 1 to 4 and then wraps: page 5 gives (5
            // - 1) % 4 + 1 = 1.
            for (int page = 2; page <= 5; page++)
            {
                fixture.Press(Keys.A);
                Assert.Equal("NEXT PAGE (" + ((page - 1) % 4 + 1) + "/4)", Text("entityNextPageButton").Trim());
            }
        }

        [Fact]
        public void CreditsPlayTheirMusicAndTurnPages()
        {
            // Music is switched on first so that the credits track can start.
            fixture.Game.AudioManager.MusicEnabled = true;
            fixture.Down(5);
            fixture.Press(Keys.Enter);
            Assert.IsType<DwCreditsScreen>(Top);
            Assert.Equal("Zodiac_Credits", fixture.Game.AudioManager.CurrentMusic);
            Assert.Contains("Credits", fixture.Texts((int)_EntityManager.UI_CREDITS));

            fixture.Press(Keys.Enter);
            // Twenty frames let the page change finish before the texts are read.
            fixture.Frames(20);
            Assert.Contains("Also available from Redfern Studio...", fixture.Texts((int)_EntityManager.UI_CREDITS));

            // Leaving the credits must bring back the main menu's track.
            fixture.Press(Keys.Escape);
            fixture.Frames(2);
            Assert.Equal("Zodiac_MainTheme", fixture.Game.AudioManager.CurrentMusic);
        }

        [Fact]
        public void MusicSwitchedOffStaysOffFromTheStart()
        {
            fixture.Game.AudioManager.MusicEnabled = false;
            // With music switched off, opening the logo screen must start no track.
            fixture.Game.AddScreen(new CompanyLogoScreen());
            Assert.False(fixture.Game.AudioManager.AnyMusicPlaying());
        }

        [Fact]
        public void AwardmentsCountAndDescribeTheSelectedOne()
        {
            fixture.Down(6);
            fixture.Press(Keys.Enter);
            Assert.IsType<DwAchievementsScreen>(Top);
            AchievementManager achievements = fixture.Game.AchievementManager;
            // Counts the unlocked achievements so that the title can be checked against a total of
            // 24.
            int acquired = 0;
            for (int i = 0; i < achievements.Size(); i++)
            {
                acquired += achievements.GetFromIndex(i).Locked ? 0 : 1;
            }
            Assert.Contains("Awardments (" + acquired + " / 24)", fixture.Texts((int)EntityManagerIndex.UI));
            // the second, completed chapter 2, is not yet revealed; the eighth, Corpse Carnage, is
            for (int i = 0; i < 7; i++)
            {
                fixture.Press(Keys.Right);
                fixture.Frames(15);
                if (i == 0)
                {
                    Assert.Equal("LOCKED", Text("entityAchievementDescription"));
                }
            }
            Assert.StartsWith("Corpse Carnage\nKilled 50 zombies", Text("entityAchievementDescription"));
        }

        [Fact]
        public void TrialChapterSelectHasChapterOneOnly()
        {
            // Enter on NEW GAME opens chapter select; its texts are read from layer 11.
            fixture.Press(Keys.Enter);
            Assert.IsType<DwChapterSelectScreen>(Top);
            Assert.Contains("Chapter 1", fixture.Texts(11));
            Assert.Contains("The Prison", fixture.Texts(11));
            fixture.Press(Keys.Right);
            // In trial mode, Right must not reach chapter 2.
            Assert.DoesNotContain("Chapter 2", fixture.Texts(11));

            Difficulty difficulty = fixture.Game.Difficulty;
            // Y steps through the three difficulties and wraps, so Hard, for example, goes back to
            // the first value.
            fixture.Press(Keys.Y);
            Assert.Equal((Difficulty)(((int)difficulty + 1) % 3), fixture.Game.Difficulty);
        }

        [Fact]
        public void PaidChapterSelectMovesAmongUnlockedChapters()
        {
            // Paid mode and the second chapter are set before the menu is opened again, so chapter
            // select is built with them. The finally block undoes both even when an assert fails.
            Guide.SetPaidForTest(true);
            fixture.Game.ChapterManager[1].unlocked = true;
            try
            {
                fixture.MainMenu();
                fixture.Press(Keys.Enter);
                fixture.Press(Keys.Right);
                fixture.Frames(15);
                Assert.Contains("Chapter 2", fixture.Texts(11));
                Assert.Contains("The Tunnel", fixture.Texts(11));
                // No third chapter is unlocked, so a second Right press must not show one.
                fixture.Press(Keys.Right);
                fixture.Frames(15);
                Assert.DoesNotContain("Chapter 3", fixture.Texts(11));
            }
            finally
            {
                fixture.Game.ChapterManager[1].unlocked = false;
                Guide.SetPaidForTest(false);
            }
        }

        [Fact]
        public void BuyingSellsNothing()
        {
            int shown = Guide.MarketplaceShown;
            // BUY FULL GAME must open the marketplace once, leave the game in trial mode and stay
            // on the main menu.
            fixture.Down(1);
            fixture.Press(Keys.Enter);
            Assert.Equal(shown + 1, Guide.MarketplaceShown);
            Assert.True(Purchase.IsTrialMode());
            Assert.IsType<DwMainMenuScreen>(Top);
        }

        [Fact]
        public void CharacterSelectCyclesAndPicksTheCharacter()
        {
            fixture.Game.AddScreen(new DwCharacterSelectScreen());
            fixture.Frames(1);
            Assert.Contains("ADAM KELLER", fixture.Texts((int)EntityManagerType.UI_GameScreen));
            // Left must move the selection to another character, with 15 frames for the move.
            fixture.Press(Keys.Left);
            fixture.Frames(15);
            Assert.Contains("HANS SCHWARZER", fixture.Texts((int)EntityManagerType.UI_GameScreen));

            // Confirming must open chapter select and store the chosen character's key in the
            // static playerDbKey.
            fixture.Press(Keys.Enter);
            fixture.Frames(2);
            Assert.IsType<DwChapterSelectScreen>(Top);
            Assert.Equal("player_hans_schwarzer", DwChapterScreen.playerDbKey);
            // The static key is set back so later games start with the usual player.
            DwChapterScreen.playerDbKey = "player_Dw1";
        }
    }
}
