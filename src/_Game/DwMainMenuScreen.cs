using _Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;

namespace _Game {
	class DwMainMenuScreen : GameScreen {
		UIMenu menu;
		Texture2D backgroundTexture;
		bool purchaseGameMenuAdded;
		Entity entityTitle;
		Entity entityTitle2;
		Entity entityTitle3;
		Entity entityVersion;
		DwStorage storage = new DwStorage();
		// This manager holds screen for when user starts game so when they return to this screen entitymanager will be empty and menu initialised
		EntityManager entityManagerStart = new EntityManager();

		public DwMainMenuScreen() {
			GameBase.ptr.Resolution.SetBackgroundColor(GameBase.ptr.GetColor(UiComponent.BackgroundClear));
			GameBase.ptr.Storage.Read(storage, GameBase.ptr.storageContainerName());
			// Determine the background
			backgroundTexture = GameBase.ptr.TextureManager.Get("textures/backgrounds/background_" + GameBase.ptr.BackgroundIndex );
			InitBackground();
			SpriteSheetDB db = (SpriteSheetDB)GameBase.ptr.Database.Get(SpriteSheetDB.key);
			SpriteSheet ssheet = db.Get("ui");
			Vector2 buttonPos = Temp.Vector2(Resolution.WidthHalf - 100, Resolution.SafeAreaYOffset + 270);
			string buttonText = "START";
			Buttons buttonPress = Buttons.Start;
			Entity entityButtonShown = EntityFactory.CreateUIButton("start", GameBase.ptr.ButtonToTextureName(buttonPress), buttonPos, buttonText, buttonPress, Keys.Enter, null, false, FontType.MediumPlus, Vector2.Zero, GameBase.ptr.InputState.ActivePlayerIndex(), UIHelper.GetTextSize(buttonText, FontType.MediumPlus, buttonPress));
			entityManagerStart.Add(entityButtonShown);
		}

		void InitBackground() {
			Entity entityBackground = EntityFactory.CreateSprite("background", backgroundTexture);
			entityBackground.Color = GameBase.ptr.GetColor(UiComponent.Background);
			GameBase.ptr.EntityManagerContainer[(int)GameScreenLayer.BackgroundImage].Add(entityBackground);
		}

		void InitUI() {
			if (entityManagerStart.Count > 0) {
				return;
			}
			// Remove any existing ui
			Clear();
			string titleText = "Dead";
			FontType gameTitleFont = FontType.Zodiac20Title;
			// Title background
			entityTitle = EntityFactory.CreateText(string.Empty, gameTitleFont, Temp.Vector2(500, 160), titleText, Color.White, Vector2.Zero, TextProperties.Centered);
			entityTitle.FadeIn(250);
			entityTitle.Scale = 1.8f;
			entityTitle.ScaleTo(250, 2f);
			GameBase.ptr.EntityManagerContainer[(int)GameScreenLayer.UIText].Add(entityTitle);
			// Title shadow
			entityTitle2 = EntityFactory.CreateText(string.Empty, gameTitleFont, Temp.Vector2(500, 160), titleText, Color.Black, Vector2.Zero, TextProperties.Centered);
			entityTitle2.FadeIn(250);
			entityTitle2.Scale = 1.8f;
			entityTitle2.ScaleTo(250, 2f);
			GameBase.ptr.EntityManagerContainer[(int)GameScreenLayer.UIText2].Add(entityTitle2);
			// Title2
			titleText = "War";
			entityTitle3 = EntityFactory.CreateText(string.Empty, gameTitleFont, Temp.Vector2(760, 160), titleText, Color.White, Vector2.Zero, TextProperties.Centered);
			entityTitle3.FadeIn(250);
			entityTitle3.Scale = 1.8f;
			entityTitle3.ScaleTo(250, 2f);
			GameBase.ptr.EntityManagerContainer[(int)GameScreenLayer.UIText].Add(entityTitle3);
			// Version
			titleText = $"Version : {GameSettings.gameVersion}.{GameSettings.gameVersionMinor}";
			if (GameSettings.gameVersion == 0) {
				titleText += " (playtest)";
			}
			entityVersion = EntityFactory.CreateText(string.Empty, FontType.MediumPlus, Temp.Vector2(Resolution.WidthHalf, 260), titleText, Color.White, Vector2.Zero, TextProperties.Centered);
			entityVersion.FadeIn(250);
			GameBase.ptr.EntityManagerContainer[(int)GameScreenLayer.UIText].Add(entityVersion);

			// Show mainmenu
			InitMainMenu();
		}

		void InitMainMenu() {
			FontType fontType;
#if __ANDROID__
			fontType = FontType.Small;
#else
			fontType = FontType.INGAMETEXT;
#endif
			menu = new UIMenu(true, TextProperties.Centered, Temp.Vector2(Resolution.WidthHalf, Resolution.SafeAreaYOffset + 240), GameBase.ptr.InputState.ActivePlayerIndex(), null, true);
			Texture2D menuBg = GameBase.ptr.TextureManager.Get("textures/ui/menu_background_medium", Temp.Point(250, 30), UIHelper.panelColor);
			DwGame game = GameBase.ptr as DwGame;
			if (game.ChapterManager.NumUnlockedChapters() == 1) {
				menu.Add("NEW GAME", chapterSelectMenuEntrySelected, menuBg, fontType);
			}
			else {
				menu.Add("SELECT CHAPTER", chapterSelectMenuEntrySelected, menuBg, fontType);
			}
			purchaseGameMenuAdded = false;
			if (Purchase.CanPlayerBuyGame(GameBase.ptr.InputState.ActivePlayerIndex())) {
				menu.Add("BUY FULL GAME", PurchaseMenuEntrySelected, menuBg, fontType);
				purchaseGameMenuAdded = true;
			}
			menu.Add("OPTIONS", OptionsMenuEntrySelected, menuBg, fontType);
			menu.Add("CONTROLS", ControlsMenuEntrySelected, menuBg, fontType);
			menu.Add("HELP", HelpMenuEntrySelected, menuBg, fontType);
			menu.Add("CREDITS", CreditsMenuEntrySelected, menuBg, fontType);
			menu.Add("AWARDMENTS", AchievementsMenuEntrySelected, menuBg, fontType);
			menu.Add("EXIT", ExitMenuEntrySelected, menuBg, fontType);
			menu.Initialise();
		}

		public override void LoadContent() {
			base.LoadContent();
		}

		private void Clear() {
			if (menu != null)
				menu.Clear();
			if (entityTitle != null) {
				GameBase.ptr.EntityManagerContainer[(int)GameScreenLayer.UIText].Remove(entityTitle);
				GameBase.ptr.EntityManagerContainer[(int)GameScreenLayer.UIText2].Remove(entityTitle2);
				GameBase.ptr.EntityManagerContainer[(int)GameScreenLayer.UIText].Remove(entityTitle3);
				entityTitle = null;
				entityTitle2 = null;
				entityTitle3 = null;
			}
			if (entityVersion != null) {
				GameBase.ptr.EntityManagerContainer[(int)GameScreenLayer.UIText].Remove(entityVersion);
				entityVersion = null;
			}
		}
		#region Menu Event Handlers

		void resumeGameMenuEntrySelected(object sender, EventArgs e) {
			Clear();
			DwGame game = GameBase.ptr as DwGame;
			Chapter lastUnlockedChapter = game.ChapterManager[game.ChapterManager.NumUnlockedChapters() - 1];
			GameBase.ptr.AddScreen(new DwChapterScreen(lastUnlockedChapter));
		}

		void chapterSelectMenuEntrySelected(object sender, EventArgs e) {
			Clear();
			bool showCharacterSelect = GameSettings.game == GameSettings.Game.DeadWar2;
			if (showCharacterSelect) {
				GameBase.ptr.AddScreen(new DwCharacterSelectScreen());
			}
			else {
				GameBase.ptr.AddScreen(new DwChapterSelectScreen());
			}
		}

		void OptionsMenuEntrySelected(object sender, EventArgs e) {
			Clear();
			GameBase.ptr.AddScreen(new DwOptionsScreen(Type()));
		}

		void ControlsMenuEntrySelected(object sender, EventArgs e) {
			Clear();
			GameBase.ptr.AddScreen(new DwControlsScreen());
		}

		void HelpMenuEntrySelected(object sender, EventArgs e) {
			Clear();
			GameBase.ptr.AddScreen(new DwHelpScreen());
		}

		void PurchaseMenuEntrySelected(object sender, EventArgs e) {
			Purchase.ShowPurchaseScreen(GameBase.ptr.InputState.ActivePlayerIndex());
		}

		void CreditsMenuEntrySelected(object sender, EventArgs e) {
			Clear();
			GameBase.ptr.AddScreen(new DwCreditsScreen());
		}

		void AchievementsMenuEntrySelected(object sender, EventArgs e) {
			Clear();
			GameBase.ptr.AddScreen(new DwAchievementsScreen());
		}

		void ExitMenuEntrySelected(object sender, EventArgs e) {
			GameBase.ptr.Exit();
		}

		void ConfirmExitMessageBoxAccepted(object sender, EventArgs e) {
			GameBase.ptr.Exit();
		}
		#endregion

		void UpdateStorage() {
			if (storage != null) {
				if (storage.done == true) {
					storage = null;
				}
			}
		}

		public override void Update(GameTime gameTime) {
			base.Update(gameTime);
			GameBase.ptr.EntityManagerContainer.Update(gameTime);
			UpdateStorage();
			entityManagerStart.Update(gameTime);
			// Show the menu
			if (menu != null) {
				menu.Update(gameTime);
				// When games purchased completley remove the purchase game menu - bit of a fudge but easiest way to get around initialisation of game on start-up and not knowing purchase status prior to that
				if (Purchase.CanPlayerBuyGame(GameBase.ptr.InputState.ActivePlayerIndex()) == false && purchaseGameMenuAdded) {
					InitUI();
				}
			}
		}

		public override void Draw(SpriteBatch spriteBatch) {
			base.Draw(spriteBatch);
			GameBase.ptr.EntityManagerContainer.Draw(spriteBatch);
			spriteBatch.End();
			TextureHelper.TextureRefractionEffect(backgroundTexture);
			// Show the text/menu
			GameBase.ptr.SpriteBatchBegin();
			entityManagerStart.Draw(spriteBatch);
			if (menu != null) {
				menu.Draw(spriteBatch);
			}
			GameBase.ptr.EntityManagerContainer[(int)GameScreenLayer.UIText].Draw(spriteBatch);
		}

		private bool HandleInputStartButton(InputState input) {
			if (entityManagerStart.Count > 0) {
				if (input.IsNewButtonPress(Buttons.Start, null, out PlayerIndex pressingPlayer)) {
					input.SetActivePlayerIndex(pressingPlayer);
					entityManagerStart.Clear();
					InitUI();
				}
			}
			return entityManagerStart.Count > 0;
		}

		public override bool HandleInput(InputState input) {
			if (HandleInputStartButton(input)) {
				return true;
			}
			if (base.HandleInput(input))
				return true;
			if (GameBase.ptr.EntityManagerContainer.HandleInput(input)) {
				return true;
			}
			return menu != null && menu.HandleInput(input);
		}

		public override void OnExit() {
			base.OnExit();
			Clear();
		}

		public override void OnEnter() {
			base.OnEnter();
			InitBackground();
			InitUI();
			// Set manager to null (if needed) and then run the GC to regain memory thats used for a map
			if (GameBase.ptr.MapManager != null) {
				GameBase.ptr.MapManager.OnExit();
				GameBase.ptr.MapManager = null;
				System.GC.Collect();
			}
			GameBase.ptr.BloomManager.Active = true;
		}

		public override ScreenType Type() {
			return ScreenType.MainMenu;
		}
	}
}
