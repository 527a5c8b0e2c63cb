/*
 * Runs a popup screen where the player steps left or right through four characters loaded from the
 * variant database and confirms one. The constructor builds a fixed title and two buttons.
 * ChangeSelectedCharacter then fills a private EntityManager with the current character's
 * portrait, name, wrapped description and loadout slots, and adds each of them to the shared
 * UI_GameScreen manager so it is updated and drawn. HandleInput moves the selection, throttled by
 * an inputDelay counter that Update drains by elapsed milliseconds. OnSelect writes the choice
 * into static fields of DwChapterScreen and queues the chapter select screen, and OnExit fades
 * every entity this screen created.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using _Core;

namespace _Game
{
	class DwCharacterSelectScreen : GameScreen
	{
		/// <summary>
		/// Minimum gap in milliseconds between two selection changes; HandleInput sets inputDelay
		/// to this and Update subtracts elapsed time from it until it reaches zero or below.
		/// </summary>
		private const int inputDelayMax = 200;
		/// <summary>
		/// Left edge for the name, description and first loadout slot, so the character details
		/// line up in one column to the right of the portrait.
		/// </summary>
		const int textX = 400;

		private int inputDelay;
		private int selectedCharacterIndex;
		/// <summary>
		/// Column counter for the next loadout slot; AddLoadouts resets it to zero and each
		/// AddLoadoutTexture call advances it by one.
		/// </summary>
		private int loadoutIndex;

		/// <summary>
		/// Filled once by GetAvailableCharacters; its order is the order the player scrolls
		/// through, and the wrap-around in ChangeSelectedCharacter depends on its Count.
		/// </summary>
		private List<VariantContainer> availableCharacters = new List<VariantContainer>();
		/// <summary>
		/// One 100x100 white texture reused as the backdrop of every loadout slot.
		/// </summary>
		private Texture2D loadoutBackgroundTexture;
		/// <summary>
		/// Holds only the entities of the currently shown character, so they can be faded out as a
		/// group when the selection changes or the screen exits; the fixed title and buttons are
		/// kept in their own fields instead.
		/// </summary>
		private EntityManager entityManager = new EntityManager();
		private Entity entityTitle;
		private Entity entityQuitButton;
		private Entity entitySelectButton;

		public DwCharacterSelectScreen() : base()
		{
			loadoutBackgroundTexture = TextureHelper.CreateTexture(
				GameBase.ptr.GraphicsDevice, 100, 100, Color.White);

			entityTitle = EntityFactory.CreateText("title",
                FontType.Header_1,
				Temp.Vector2(
					Resolution.WidthHalf,
					Resolution.SafeAreaYOffset + 50),
				"CHARACTER SELECT",
				Color.White,
                Vector2.Zero,
				TextProperties.Centered);

			entityTitle.FadeInFromLeft();
			GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.UI_GameScreen].Add(entityTitle);

			FontType fontType = FontType.Text_Regular_0;
			string text = "EXIT";
			float buttonY = Resolution.Height - Resolution.SafeAreaYOffset - 50;
			Buttons button = Buttons.B;

			// B or Escape triggers OnBack. Because the button sits in the shared UI manager,
			// EntityManagerContainer.HandleInput sees input before the left/right checks in
			// HandleInput.
			entityQuitButton = EntityFactory.CreateUIButton("", GameBase.ptr.ButtonToTextureName(button),
				Temp.Vector2(Resolution.WidthHalf - 150, buttonY),
				text, button, Keys.Escape, new EventHandler(OnBack),
				false, fontType, Vector2.Zero, GameBase.ptr.InputState.ActivePlayerIndex(),
				UIHelper.GetTextSize(text, fontType, button));
			entityQuitButton.FadeInFromLeft();
			GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.UI_GameScreen].Add(entityQuitButton);

			text = "SELECT";
			button = Buttons.A;

			entitySelectButton = EntityFactory.CreateUIButton("", GameBase.ptr.ButtonToTextureName(button),
				Temp.Vector2(Resolution.WidthHalf + 150, buttonY),
				text, button, Keys.Enter, new EventHandler(OnSelect),
				false, fontType, Vector2.Zero, GameBase.ptr.InputState.ActivePlayerIndex(),
				UIHelper.GetTextSize(text, fontType, button));
			entitySelectButton.FadeInFromLeft();
			GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.UI_GameScreen].Add(entitySelectButton);

			// The list must be filled before the first ChangeSelectedCharacter call, which indexes
			// into it. Passing 0 shows index 0 without moving and fades it in from the left.
			GetAvailableCharacters();
			
			ChangeSelectedCharacter(0);
		}

		private void GetAvailableCharacters()
		{
			// The as cast yields null if the stored object is not a VariantDB, and the following
			// Get would then throw a NullReferenceException; the four entries are added in scroll
			// order.
			availableCharacters.Add((GameBase.ptr.Database.Get(VariantDB.key) as VariantDB).Get(DwChapterScreen.playerAdamKellerDbKey));
			availableCharacters.Add((GameBase.ptr.Database.Get(VariantDB.key) as VariantDB).Get(DwChapterScreen.playerMarkVernerDbKey));
			availableCharacters.Add((GameBase.ptr.Database.Get(VariantDB.key) as VariantDB).Get(DwChapterScreen.playerAngelDeMarcoDbKey));
			availableCharacters.Add((GameBase.ptr.Database.Get(VariantDB.key) as VariantDB).Get(DwChapterScreen.playerHansSchwarzerDbKey));
		}

		/// <summary>
		/// Direction -1 (moving left) brings new entities in from the right; 0 or +1 brings them in
		/// from the left, so content slides with the selection.
		/// </summary>
		private void FadeIn(Entity entity, int change)
		{
			if(change == -1)
			{
				entity.FadeInFromRight();
			}
			else
			{
				entity.FadeInFromLeft();
			}
		}

		/// <summary>
		/// Mirror of FadeIn for outgoing entities: -1 sends them off to the left, anything else
		/// sends them to the right.
		/// </summary>
		private void FadeOut(Entity entity, int change)
		{
			if(change == -1)
			{
				entity.FadeOutAndDieToLeft();
			}
			else
			{
				entity.FadeOutAndDieToRight();
			}
		}

		/// <summary>
		/// Expects changeIndex of -1, 0 or +1, because the wrap check only catches stepping exactly
		/// one past either end. With four characters, index 3 plus 1 becomes 4 and wraps to 0, and
		/// index 0 minus 1 becomes -1 and wraps to 3.
		/// </summary>
		private void ChangeSelectedCharacter(int changeIndex)
		{
			foreach(Entity oldEntity in entityManager)
			{
				FadeOut(oldEntity, changeIndex);
			}

			// Clearing only drops the old entities from the local list. They were also added to
			// the shared UI manager, which this screen still updates and draws while they fade.
			entityManager.Clear();

			selectedCharacterIndex += changeIndex;

			if(selectedCharacterIndex == -1)
			{
				selectedCharacterIndex = availableCharacters.Count - 1;
			}
			else if(selectedCharacterIndex == availableCharacters.Count)
			{
				selectedCharacterIndex = 0;
			}

			VariantContainer character = availableCharacters[selectedCharacterIndex];
			// player_name_key picks the loadout in AddLoadouts; OnSelect reads the same field
			// again for the chosen character.
			string characterPlayerNameKey = character.GetString(VariantCommonNames.player_name_key);
			string textureName = character.GetString(VariantCommonNames.image_name);
			Entity entity;

			// Character image
			entity = EntityFactory.CreateSprite(textureName,
				GameBase.ptr.TextureManager.Get(
					string.Format("textures/ui/character_selection/{0}", textureName),
					Temp.Point(219, textX)), Vector2.Zero);
			entity.Position = Temp.Vector2(Resolution.SafeAreaXOffset, 185);
			entityManager.Add(entity);

			// Character name
			entity = EntityFactory.CreateText(string.Empty,
				FontType.Header_1,
				Temp.Vector2(textX, 175),
				character.GetString(VariantCommonNames.name),
				Color.White, Vector2.Zero, TextProperties.Regular);
			entityManager.Add(entity);

			// Character description
			entity = EntityFactory.CreateText(string.Empty,
				FontType.Text_Regular_0, Temp.Vector2(textX, 275),
				StringHelper.Wrap(character.GetString(VariantCommonNames.description), 60),
				Color.White, Vector2.Zero, TextProperties.Regular);
			entityManager.Add(entity);
		
			// Loadout slots go into the same local manager, so the loop below fades them in along
			// with the portrait and text.
			AddLoadouts(characterPlayerNameKey);

			// Only after every entity for the character exists are they pushed to the shared UI
			// manager and given the same slide direction.
			foreach(Entity e in entityManager)
			{
				GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.UI_GameScreen].Add(e);
				FadeIn(e, changeIndex);
			}
		}

		/// <summary>
		/// Resets the slot column, then adds one slot per item for the matching character key, laid
		/// out left to right in call order. A key that matches no branch leaves the character with
		/// no loadout slots.
		/// </summary>
		private void AddLoadouts(string characterKey)
		{
			loadoutIndex = 0;

			if(characterKey == DwChapterScreen.playerAdamKellerDbKey)
			{
				AddLoadoutTexture("weapon_knife");
				AddLoadoutTexture("weapon_pistol");
				AddLoadoutTexture("weapon_mp5");
				AddLoadoutTexture("c4");
				AddLoadoutTexture("weapon_remote_bomb");
				AddLoadoutTexture("weapon_mine");
				AddLoadoutTexture("health");
			}
			else if(characterKey == DwChapterScreen.playerMarkVernerDbKey)
			{
				AddLoadoutTexture("weapon_knife");
				AddLoadoutTexture("weapon_pistol");
				AddLoadoutTexture("weapon_m16");
				AddLoadoutTexture("c4");
				AddLoadoutTexture("weapon_mine", 3);
				AddLoadoutTexture("health");
			}
			else if(characterKey == DwChapterScreen.playerAngelDeMarcoDbKey)
			{
				AddLoadoutTexture("weapon_baseball_bat");
				AddLoadoutTexture("weapon_pistol_silencer");
				AddLoadoutTexture("c4", 4);
				AddLoadoutTexture("weapon_remote_bomb", 4);
				AddLoadoutTexture("weapon_mine", 4);
				AddLoadoutTexture("health", 3);
			}
			else if(characterKey == DwChapterScreen.playerHansSchwarzerDbKey)
			{
				AddLoadoutTexture("weapon_knife");
				AddLoadoutTexture("weapon_pistol");
				AddLoadoutTexture("weapon_shotgun");
				AddLoadoutTexture("weapon_rpg");
				AddLoadoutTexture("c4", 4);
			}
			else if(characterKey == DwChapterScreen.playerDw1DbKey)
			{
				AddLoadoutTexture("weapon_knife");
				AddLoadoutTexture("weapon_pistol");
				AddLoadoutTexture("weapon_mp5");
				AddLoadoutTexture("c4");
				AddLoadoutTexture("weapon_remote_bomb");
				AddLoadoutTexture("weapon_mine");
				AddLoadoutTexture("health", 2);
			}
		}

		private void AddLoadoutTexture(string name)
		{
			AddLoadoutTexture(name, 1);
		}

		/// <summary>
		/// Slot x is textX plus 105 per earlier slot, at a fixed y of 450; the third slot
		/// (loadoutIndex 2) sits at x 610. The icon name is "ui_icon_" plus the item name. A red
		/// count at offset (80, 20) appears only when num is above 1, so single items show no
		/// number.
		/// </summary>
		private void AddLoadoutTexture(string name, int num)
		{
			Vector2 backgroundPosition = new Vector2(textX + (loadoutIndex * 105), 450);

			// Background
			Entity entity = EntityFactory.CreateSprite(string.Empty, loadoutBackgroundTexture, Vector2.Zero);
			entity.Position = backgroundPosition;
			entityManager.Add(entity);

			// Texture
			entity = EntityFactory.CreateSprite(string.Empty, "ui_icon_" + name, backgroundPosition, 0.0f);
			entityManager.Add(entity);

			// Text
			if(num > 1)
			{
				entityManager.Add(EntityFactory.CreateTextWithBackground(string.Empty,
					FontType.Text_Small_Bold_0,
					Temp.Vector2(backgroundPosition.X + 80, backgroundPosition.Y + 20),
					num.ToString(), Color.Red));
			}

			loadoutIndex++;
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			GameBase.ptr.EntityManagerContainer.Update(gameTime);

			if(inputDelay > 0)
			{
				// The delay is only decremented while positive, so it can end slightly below zero,
				// which HandleInput treats the same as zero.
				inputDelay -= gameTime.ElapsedGameTime.Milliseconds;
			}

			GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.UI_Static].Update(gameTime);
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			base.Draw(spriteBatch);

			// Only the UI_GameScreen manager is drawn here; it holds the title, the buttons and
			// every character entity this screen adds.
			GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.UI_GameScreen].Draw(spriteBatch);
		}

		public void OnBack(object sender, EventArgs args)
		{
			OnExit();
		}

		/// <summary>
		/// Publishes the chosen character's key and description through DwChapterScreen's static
		/// fields and adds the chapter select screen before exiting this popup.
		/// </summary>
		public void OnSelect(object sender, EventArgs args)
		{
			DwChapterScreen.playerDbKey = availableCharacters[selectedCharacterIndex].GetString(VariantCommonNames.player_name_key);
			DwChapterScreen.playerDescription = availableCharacters[selectedCharacterIndex].GetString(VariantCommonNames.player_description);
			GameBase.ptr.AddScreen(new DwChapterSelectScreen());
			OnExit();
		}

		/// <summary>
		/// The base screen and then the entity managers may consume input first. Left is checked
		/// before right, so pressing both moves left, and either move resets inputDelay to 200 ms.
		/// The method returns false even after a move.
		/// </summary>
		public override bool HandleInput(InputState input)
		{
			if(base.HandleInput(input))
			{
				return true;
			}

			if(GameBase.ptr.EntityManagerContainer.HandleInput(input))
			{
				return true;
			}

			if(inputDelay <= 0)
			{
				if(input.IsRepeatableButtonPress(Buttons.DPadLeft) ||
					input.IsRepeatableButtonPress(Buttons.LeftThumbstickLeft) ||
					input.IsRepeatableButtonPress(Buttons.RightThumbstickLeft) ||
					input.IsRepeatableButtonPress(Buttons.LeftShoulder) ||
					input.IsKeyPress(Keys.Left))
				{
					GameBase.ptr.AudioManager.PlaySound("chapter_selection");
					ChangeSelectedCharacter(-1);
					inputDelay = inputDelayMax;
				}
				else if(input.IsRepeatableButtonPress(Buttons.DPadRight) ||
					input.IsRepeatableButtonPress(Buttons.LeftThumbstickRight) ||
					input.IsRepeatableButtonPress(Buttons.RightThumbstickRight) ||
					input.IsRepeatableButtonPress(Buttons.RightShoulder) ||
					input.IsKeyPress(Keys.Right))
				{
					GameBase.ptr.AudioManager.PlaySound("chapter_selection");
					ChangeSelectedCharacter(1);
					inputDelay = inputDelayMax;
				}
			}

			return false;
		}

		/// <summary>
		/// Fades the current character's entities and the three fixed ones, then flags the screen
		/// with deleteMe.
		/// </summary>
		public override void OnExit()
		{
			base.OnExit();

			foreach(Entity entity in entityManager)
			{
				entity.FadeAndDie();
			}

			entityQuitButton.FadeAndDie();
			entitySelectButton.FadeAndDie();
			entityTitle.FadeAndDie();
			deleteMe = true;
		}

		public override bool IsPopup()
		{
			return true;
		}

		public override ScreenType Type()
		{
			return ScreenType.DwCharacterSelect;
		}
	}
}
