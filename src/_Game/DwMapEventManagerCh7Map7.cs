using _Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace _Game {
	/// <summary>
	/// Last map of the chapter. Allies sneak to random exit tiles, zombies start spawning once the
	/// player moves left past tile X 102, and stepping on an exit tile runs the ending text, then
	/// an Ok button, then chapter completion.
	/// </summary>
	public class DwMapEventManagerCh7Map7 : MapEventManager {
		private TimerRandom timeZombieSpawn;
		private List<Point> spawnTiles = new List<Point>();
		private Entity entitySon;
		private bool playEndingMusic;

		public DwMapEventManagerCh7Map7(Map _map, Chapter _chapter) : base(_map, _chapter) {
			missionTextTitle = "Get to the chopper!";
			missionTextInventory = missionTextTitle;
			// Exit Tiles
			exitTiles.Add(Temp.Point(10, 17));
			exitTiles.Add(Temp.Point(11, 17));
			exitTiles.Add(Temp.Point(11, 18));
			exitTiles.Add(Temp.Point(11, 19));
			exitTiles.Add(Temp.Point(10, 20));
			exitTiles.Add(Temp.Point(9, 16));
			exitTiles.Add(Temp.Point(8, 16));
			exitTiles.Add(Temp.Point(9, 21));
			exitTiles.Add(Temp.Point(8, 21));
			exitTiles.Add(Temp.Point(7, 21));
			// Zombie spawn tiles
			spawnTiles.Add(new Point(100, 16));
			spawnTiles.Add(new Point(100, 20));
			spawnTiles.Add(new Point(100, 23));
			// Son
			entitySon = base.InitSon();
			// The loop below runs after this, so if the son is in the Level layer and his key has
			// no "soldier", his order is replaced with SneakTo.
			entitySon.AIOrder = AIOrder.Stay;
			portraitManager.Add(entitySon);
			// Start up the chopper blades
			Entity entityRotor = GameBase.ptr.EntityManagerContainer.FromKey("prop_helicopter_rotor");
			entityRotor.Spin(0.4f, 5);
			GameBase.ptr.AudioManager.PlaySound("rotor_blades", entityRotor.Position);
			// Tag the allied entities with a goal of sneaking off map
			foreach (Entity v in GameBase.ptr.EntityManagerContainer[(int)GameScreenLayer.Level]) {
				if (v.IsPlayer() == false) {
					if (v.DbKey().Contains("soldier")) {
						v.AIOrder = AIOrder.Patrol;
					}
					else {
						// Set them to sneak off map
						v.Flags.Set(EntityFlag.Stealth, true);
						v.AIOrder = AIOrder.SneakTo;
						// Each non-soldier ally draws its own tile from the ten exit tiles, so
						// several may head for the same one.
						v.PositionToMoveTo = map.MapToWorld(exitTiles[GameBase.ptr.Rand.GetInt(exitTiles.Count)]);
					}
					// Runs whichever branch was taken above, so the son's speed is set even when
					// his order changes.
					if (v == entitySon) {
						entitySon.Speed = 200f;
					}
				}
			}

		}

		public override bool OnChangeTile(Entity entity) {
			if (entity.IsPlayer()) {
				// As soon as the player crosses the line send off zombies to kill the allied characters
				if (timeZombieSpawn == null && entity.PositionTile.X < 102) {
					timeZombieSpawn = new TimerRandom(250, 2000);
				}
			}
			else if (entity.IsAlly() && entity != entitySon) {
				// Allies that have reached the map exit tiles are now safe and needn't be factored into mission fail conditions
				if (exitTiles.Contains(entity.PositionTile) && entity.DbKey().Contains("soldier") == false) {
					entity.FadeAndDie();
				}
			}
			return base.OnChangeTile(entity);
		}

		public override void OnInteract(Entity entity) {
			base.OnInteract(entity);
		}

		public override void OnKilledEntity(Entity entity) {
			// Check if player's son's has been killed
			if (entitySon == entity) {
				GameBase.ptr.MapManager.OnFailedObjective($"Your son has died!");
			}
			base.OnKilledEntity(entity);
		}

		public override string MusicName() {
			if (playEndingMusic) {
				return "Zodiac_Credits";
			}
			return "ZodiacCore_Combat";
		}

		public override void Update(GameTime gameTime) {
			// Send any AI without a target after the player
			foreach (Entity v in GameBase.ptr.EntityManagerContainer[(int)GameScreenLayer.LevelAI]) {
				if (v.Target == null) {
					v.Target = player;
				}
			}


			if (timeZombieSpawn != null && timeZombieSpawn.Update(gameTime)) {
				// When spawning is not allowed, that tick's zombie is dropped, not queued.
				if (GameBase.ptr.CanSpawnEntity()) {
					EntityFactory.CreateZombie(spawnTiles, (int)GameScreenLayer.Level);
				}
			}
			// The null check and the reset of runningCutscene below make the button get built only
			// once.
			if (runningCutscene && entityCutsceneText.HasTimedTextFinished() && entityCutsceneButton == null) {
				// Once the ending text has finished show the continue button
				Buttons buttonPress = Buttons.A;
				string buttonText = "Ok";
				SpriteSheetDB db = (SpriteSheetDB)GameBase.ptr.Database.Get(SpriteSheetDB.key);
				SpriteSheet ssheet = db.Get("ui");
				entityCutsceneButton = EntityFactory.CreateUIButton("", GameBase.ptr.ButtonToTextureName(buttonPress), Temp.Vector2(600, 600), buttonText, buttonPress, Keys.Enter, OnEndGame, false, FontType.Medium, Vector2.Zero, GameBase.ptr.InputState.ActivePlayerIndex(), UIHelper.GetTextSize(buttonText, FontType.Medium, buttonPress));
				GameBase.ptr.EntityManagerContainer[(int)GameScreenLayer.UIText].Add(entityCutsceneButton);
				// Stop running the cutscene code
				runningCutscene = false;
			}
			base.Update(gameTime);
		}

		public override void OnExitMapTiles(object sender, System.EventArgs args) {
			// Runs on every exit-tile event, which also stops the rotor sound started in the
			// constructor.
			GameBase.ptr.AudioManager.StopAllSounds();
			// While the ending text is running, further exit events do nothing. Once the button
			// exists, runningCutscene is false again, so the next event goes through EndCutscene
			// straight to EndGame.
			if (runningCutscene == false) {
				EndCutscene();
			}
		}

		private void EndCutscene() {
			// Set before the early return so both paths switch to the ending music.
			playEndingMusic = true;
			if (entityCutsceneButton != null) {
				EndGame();
				return;
			}
			// You have won the game and there aren't any save game places so put in message for replaying the chapter
			runningCutscene = true;
			Texture2D chapterTexture = GameBase.ptr.TextureManager.Get("textures/chapters/chapter_ending", Temp.Point(Resolution.Width, Resolution.Height), Color.DarkGray);
			entityCutsceneBackground = EntityFactory.CreateSprite(string.Empty, chapterTexture, Vector2.Zero);
			entityCutsceneBackground.Color = GameBase.ptr.GetColor(UiComponent.Background);
			entityCutsceneBackground.FadeIn(500);
			GameBase.ptr.EntityManagerContainer[(int)GameScreenLayer.UIText].Add(entityCutsceneBackground);
			// Cutscene text
			string endingText = "I had managed to rescue my son, but countless others had not been so lucky. As our helicopter flew to safety we heard reports that the undead had started appearing in other cities around the country. As the army fought running battles in the streets society was descending into chaos.\n\nThis was the end of my battle to save my son, but for the rest of humanity the war against the dead was just beginning...";
			endingText = StringHelper.Wrap(endingText, 50);
			entityCutsceneText = EntityFactory.CreateTimedText(string.Empty, FontType.INGAMETEXT, Temp.Vector2(Resolution.WidthHalf, 300), endingText, Color.White, Vector2.Zero, TextProperties.Centered, 50);
			entityCutsceneText.FadeIn(500);
			GameBase.ptr.EntityManagerContainer[(int)GameScreenLayer.UIText].Add(entityCutsceneText);
			GameBase.ptr.AchievementManager.UpdateAchievementProgress(AchievementType.CompletedChapter6);
		}

		private void EndGame() {
			mapManager.DrawMap = false;
			runningCutscene = false;
			// Assumes the background, text and button all exist. Both callers only get here after
			// the button has been created.
			entityCutsceneBackground.FadeAndDie(500);
			entityCutsceneText.FadeAndDie(500);
			entityCutsceneButton.FadeAndDie(500);
			// After game is finished set the player back to the start and exit to main menu
			OnExitMap();
		}

		public void OnEndGame(object sender, System.EventArgs args) {
			// A button press before the timed text has finished is ignored.
			if (entityCutsceneText.HasTimedTextFinished()) {
				EndGame();
			}
		}

		public override void OnExitMap() {
			// Does not call the base method. Leaving this map always marks the chapter completed.
			Map.mapToLoad = Map.ChapterCompleted;
		}

	}
}
