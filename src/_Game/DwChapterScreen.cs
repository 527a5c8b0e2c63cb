/*
 * Runs play of a chapter: it loads maps on demand through its own content manager and attaches a
 * per-map event manager. When a map asks for the chapter-completed marker, it shows an
 * end-of-chapter overlay with buttons to continue or return to the main menu. The constructors set
 * the static Map.mapToLoad and put a fresh MapManager on the game singleton, and LoadContent then
 * sets up the player and performs the first load. Every Update checks Map.mapToLoad again, so any
 * code that assigns that static field triggers a map switch on the next frame. The screen asks to
 * be removed once the MapManager state becomes ChangeToMainMenu.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using _Core;

namespace _Game
{
	class DwChapterScreen : GameScreen
	{
		/// <summary>
		/// Separate content manager rooted at the game's content directory; maps and chapter sprite
		/// sheets are loaded through it, so UnloadContent releases them all together.
		/// </summary>
		ContentManager contentManager;
		/// <summary>
		/// Null when the screen is built from a bare map name; in that case no achievements are
		/// updated, no save is written, no next chapter is offered and the completion overlay is
		/// plain dark red.
		/// </summary>
		Chapter chapter;
		/// <summary>
		/// Holds the save object written on chapter completion until UpdateStorage sees its done
		/// flag and drops it.
		/// </summary>
		DwStorage storage;
		/// <summary>
		/// Stays non-null while the completion buttons exist; the check in OnCompletedChapter keeps
		/// a second next-chapter button from being created, and OnNextChapter clears both fields.
		/// </summary>
		Entity entityAdvanceChapterButton;
		Entity entityMainMenuButton;

		/// <summary>
		/// Chains to the map-name constructor with the chapter's start map, and that body runs
		/// first, so chapter is still null while it executes.
		/// </summary>
		public DwChapterScreen(Chapter _chapter) : this(_chapter.StartMap, false)
		{
			chapter = _chapter;
		}

		/// <summary>
		/// Only records the map name in the static Map.mapToLoad; the actual load happens later in
		/// UpdateMapToLoad, and any previous MapManager on the game object is replaced here.
		/// </summary>
		public DwChapterScreen(string mapName, bool mapEditor)
		{
			GC.Collect();

			Map.mapToLoad = mapName;
			contentManager = new ContentManager (GameBase.ptr.Services, GameBase.ptr.Content.RootDirectory);

			GameBase.ptr.MapManager = new MapManager();
		}

		/// <summary>
		/// The player is set up from the static playerDbKey and playerDescription before the first
		/// map load, because InitMapEventManagerFactory reads MapManager.Player to reset its injury
		/// flag.
		/// </summary>
		public override void LoadContent()
		{
			base.LoadContent ();
			GameBase.ptr.MapManager.LoadContent ();
			GameBase.ptr.MapManager.InitPlayer( playerDbKey, playerDescription );
			UpdateMapToLoad ();
		}

		/// <summary>
		/// Unloading the private content manager frees every map and sprite sheet this screen
		/// loaded, then a collection reclaims them.
		/// </summary>
		public override void UnloadContent()
		{
			base.UnloadContent();
			contentManager.Unload ();
			GC.Collect();
		}

		/// <summary>
		/// Each stat row sits 30 pixels below the previous one: row 0 is at (300, 200), row 2 at
		/// (300, 260).
		/// </summary>
		Vector2 GetStatPosition(int i)
		{
			return Temp.Vector2 (300, 200 + i * 30);
		}

		/// <summary>
		/// Staggers the fade-in by 100 per row: row 0 waits 1000, row 3 waits 1300.
		/// </summary>
		int GetStatDelayedFadeTime(int i)
		{
			return 1000 + i * 100;
		}

		public override void OnEnter()
		{
			GameBase.ptr.GameSpeed = 1;
		}

		/// <summary>
		/// The map manager is exited, unloaded and dropped, and the entity container is
		/// reinitialised so no chapter entities survive into the next screen.
		/// </summary>
		public override void OnExit()
		{
			GameBase.ptr.MapManager.OnExit();
			GameBase.ptr.MapManager.UnloadContent();
			GameBase.ptr.MapManager = null;
			GameBase.ptr.EntityManagerContainer.Init();
		}

		/// <summary>
		/// statCount picks both the row position and the fade delay; a new record appends "
		/// (RECORD)" and switches the colour from white to red.
		/// </summary>
		void CreateEntityStat( string text, int statCount, bool newRecord )
		{
			FontType fontType = FontType.BebasNeue_30;
			Color normalColor = Color.White;
			Color recordColor = Color.Red;
			Entity statEntity = EntityFactory.CreateText( string.Empty, fontType, GetStatPosition( statCount ), ( newRecord ? text + " (RECORD)" : text ), newRecord ? recordColor : normalColor );
			statEntity.DelayedFadeIn( GetStatDelayedFadeTime( statCount ), 250 );
			GameBase.ptr.EntityManagerContainer[(int)UiManager.ZOrder.Hud].Add( statEntity );
		}

		void OnCompletedChapter()
		{
			// Set bloom manager active so adding more entities won't cause a crash
			GameBase.ptr.BloomManager.Active = true;

			// Marks the map manager as finished with ChapterCompleted before the overlay, text and
			// buttons are added on top.
			GameBase.ptr.MapManager.OnChapterFinished (MapManager.State.ChapterCompleted);
			GameBase.ptr.MapManager.CurrentMap.FadeDownDarkness ();

			Texture2D overlayTexture;

			// A chapter gets its own full-screen texture, tinted with the selected-button colour;
			// without one, a solid dark red texture at screen resolution is made instead.
			if (chapter != null)
			{
				overlayTexture = GameBase.ptr.TextureManager.Get ( "textures/chapters/" + chapter.TextureName, Temp.Point(Resolution.Width, Resolution.Height), GameBase.ptr.GetColor(UiComponent.SelectedButton));
			}
			else 
			{
				overlayTexture = TextureHelper.CreateTexture(GameBase.ptr.GraphicsDevice, Resolution.Width, Resolution.Height, Color.DarkRed);
			}

			{
				Entity overlay = EntityFactory.CreateSprite("overlay", overlayTexture);
				overlay.Color = GameBase.ptr.GetColor(UiComponent.SelectedButton);
				overlay.FadeIn(1000);
				GameBase.ptr.EntityManagerContainer[(int)UiManager.ZOrder.Hud].Add( overlay );
			}

			{
				// The same text is created twice, white on the Hud layer and black on the
				// ShadowHud layer, with matching fade and a scale from 0.8 up to 2 over 2000, so
				// the shadow copy tracks the visible one.
				string completeText = "Chapter completed";
				Entity completeTextEntity = EntityFactory.CreateText(string.Empty, FontType.HelveticaNeue_36, Temp.Vector2(Resolution.WidthHalf, Resolution.HeightHalf), completeText, Color.White, Vector2.Zero, TextProperties.Centered);
				completeTextEntity.FadeIn(500);
				completeTextEntity.Scale = 0.8f;
				completeTextEntity.ScaleTo(2000, 2);
				GameBase.ptr.EntityManagerContainer[(int)UiManager.ZOrder.Hud].Add( completeTextEntity );

				completeTextEntity = EntityFactory.CreateText(string.Empty, FontType.HelveticaNeue_36, Temp.Vector2(Resolution.WidthHalf, Resolution.HeightHalf), completeText, Color.Black, Vector2.Zero, TextProperties.Centered);
				completeTextEntity.FadeIn(500);
				completeTextEntity.Scale = 0.8f;
				completeTextEntity.ScaleTo(2000, 2);
				GameBase.ptr.EntityManagerContainer[(int)UiManager.ZOrder.ShadowHud].Add( completeTextEntity );
			}

			if (chapter != null)
			{
				// HasBeenInjured is reset to false on the first map of each chapter in
				// InitMapEventManagerFactory, so this progress counts only a chapter finished
				// without injury since that reset.
				if (!GameBase.ptr.MapManager.Player.AwarenessComponentLookup.HasBeenInjured)
				{
					GameBase.ptr.AchievementManager.UpdateAchievementProgress( AchievementType.MasterOfTheShadows );
				}

				GameBase.ptr.AchievementManager.UpdateAchievementProgress(chapter.CompletionAchievement);

				if (CanAdvanceChapter())
				{
					// Unlocks the chapter at the index one past the current ChapterType;
					// CanAdvanceChapter has already excluded Ch7.
					Chapter newChapter = ( GameBase.ptr as DwGame ).ChapterManager[(int)(chapter.ChapterType + 1)];
					newChapter.unlocked = true;
				}

				// The new save object is kept in the field so UpdateStorage can release it once
				// its done flag is set.
				storage = new DwStorage();
				GameBase.ptr.Storage.Write(storage, GameBase.ptr.storageContainerName());
			}

			SpriteSheet uiSpriteSheet = ( GameBase.ptr.Database.Get( SpriteSheetDB.key ) as SpriteSheetDB ).Get( "ui" );
			// The main-menu button uses gamepad A by default; when a next-chapter button is
			// created it takes A, and main menu moves to B so the two never share a button. The
			// keyboard keys are Enter and Escape respectively.
			Buttons nextScreenButton = Buttons.A;

			if (CanAdvanceChapter() && entityAdvanceChapterButton == null)
			{
				string chapterText = "Next chapter";
				Buttons advanceChapterButton = Buttons.A;
				entityAdvanceChapterButton = EntityFactory.CreateUIButton("", GameBase.ptr.ButtonToTextureName(advanceChapterButton), Temp.Vector2(700, 600), chapterText, advanceChapterButton, Keys.Enter, OnNextChapter, false, FontType.BebasNeue_30, Vector2.Zero, GameBase.ptr.InputState.ActivePlayerIndex(), UIHelper.GetTextSize(chapterText, FontType.BebasNeue_30, advanceChapterButton) );
				GameBase.ptr.EntityManagerContainer[(int)UiManager.ZOrder.Hud].Add(entityAdvanceChapterButton);

				nextScreenButton = Buttons.B;
			}

			string mainMenu = "Main Menu";
			entityMainMenuButton = EntityFactory.CreateUIButton("", GameBase.ptr.ButtonToTextureName(nextScreenButton), Temp.Vector2(400, 600), mainMenu, nextScreenButton, Keys.Escape, OnQuitToMainMenu, false, FontType.BebasNeue_30, Vector2.Zero, GameBase.ptr.InputState.ActivePlayerIndex(), UIHelper.GetTextSize(mainMenu, FontType.BebasNeue_30, nextScreenButton) );
			GameBase.ptr.EntityManagerContainer[(int)UiManager.ZOrder.Hud].Add(entityMainMenuButton);
		}

		/// <summary>
		/// False with no chapter and for Ch7; true for every other chapter type.
		/// </summary>
		public bool CanAdvanceChapter()
		{
			return chapter != null && chapter.ChapterType != ChapterType.Ch7;
		}

		/// <summary>
		/// If the player can still buy the game, only the purchase screen is shown and the overlay
		/// stays. Otherwise the next chapter is loaded in place on this same screen instead of
		/// opening a new one.
		/// </summary>
		public void OnNextChapter( object sender, EventArgs _args )
		{
			// Ensure that player music stops
			GameBase.ptr.AudioManager.StopAllSounds ();

			// Offer the purchase screen if the player can buy the game
			if (Purchase.CanPlayerBuyGame(GameBase.ptr.InputState.ActivePlayerIndex()))
			{
				Purchase.ShowPurchaseScreen(GameBase.ptr.InputState.ActivePlayerIndex());
			}
			else if (CanAdvanceChapter())
			{
				// Clearing these lets a later OnCompletedChapter pass its null check and create
				// fresh buttons.
				entityAdvanceChapterButton = null;
				entityMainMenuButton = null;
				// Fades out and removes everything on the Hud layer, including the overlay, the
				// completion text and both buttons.
				GameBase.ptr.EntityManagerContainer[(int)UiManager.ZOrder.Hud].FadeAndDie();

				// The same teardown as OnExit, followed by a new MapManager, so the next chapter
				// starts with no maps cached.
				GameBase.ptr.MapManager.OnExit ();
				GameBase.ptr.MapManager.UnloadContent();
				GameBase.ptr.MapManager = null;
				GC.Collect ();
				GameBase.ptr.MapManager = new MapManager ();
				GameBase.ptr.GameSpeed = 1;

				// Advances chapter, sets the static map request to its start map and loads it at
				// once through UpdateMapToLoad rather than waiting for the next Update.
				chapter = ( GameBase.ptr as DwGame).ChapterManager[(int)(chapter.ChapterType + 1)];
				Map.mapToLoad = chapter.StartMap;
				// Unlike LoadContent, this uses playerDw1DbKey and playerDw1Description rather
				// than the reassignable playerDbKey and playerDescription.
				GameBase.ptr.MapManager.InitPlayer( playerDw1DbKey, playerDw1Description );
				UpdateMapToLoad ();
			}
		}

		/// <summary>
		/// DeleteMe returns true once this state is set, so the screen is removed.
		/// </summary>
		public void OnQuitToMainMenu( object sender, EventArgs _args )
		{
			GameBase.ptr.MapManager.state = MapManager.State.ChangeToMainMenu;
			GameBase.ptr.AudioManager.StopAllSounds ();
		}

		/// <summary>
		/// Returns how many entities the lookup leaves in the list for the ally squad name in the
		/// NPC entity manager.
		/// </summary>
		int NumAlliedSquadMembers()
		{
			List<Entity> npcs = new List<Entity>();
			GameBase.ptr.EntityManagerContainer[InGamePanel.NpcEntityManagerIndex].ContainsKey( MapEventManager.allySquadName, npcs );
			return npcs.Count;
		}

		/// <summary>
		/// A black sprite that fades and dies over 1000 is inserted at index 0 of the Overlay
		/// layer, hiding the new map while it appears.
		/// </summary>
		void ScreenTransition()
		{
			int time = 1000;
			Texture2D texture = GameBase.ptr.TextureManager.Get("textures/backgrounds/empty_screen_texture");

			Entity overlay = EntityFactory.CreateSprite( string.Empty, texture );
			overlay.Color = Color.Black;
			overlay.FadeAndDie( time );

			List<Entity> overlayEntityManager = GameBase.ptr.EntityManagerContainer[(int)UiManager.ZOrder.Overlay];
			overlayEntityManager.Insert( 0, overlay );
		}

		/// <summary>
		/// Called from LoadContent, OnNextChapter and every Update. An empty request does nothing,
		/// and a request matching the current map's name is just cleared. A new request either
		/// handles the chapter-completed marker or loads and activates the named map.
		/// </summary>
		void UpdateMapToLoad()
		{
			if (!string.IsNullOrEmpty( Map.mapToLoad ))
			{
				bool updateScreenTransition = false;
				if (GameBase.ptr.MapManager.CurrentMap == null || Map.mapToLoad != GameBase.ptr.MapManager.CurrentMap.Name)
				{
					// Leaving the final map Ch7Map7 with the completion marker goes straight to
					// the main menu; any other map shows the completion overlay.
					if ( Map.mapToLoad == Map.ChapterCompleted )
					{
						// last map, so complete the game completion
						if ( GameBase.ptr.MapManager.CurrentMap.Name == "Ch7Map7" )
						{
							GameBase.ptr.MapManager.state = MapManager.State.ChangeToMainMenu;
							GameBase.ptr.AudioManager.StopAllSounds ();
						}
						else
						{
							OnCompletedChapter();
						}
					}
					else
					{
						updateScreenTransition = true;
						// Ch5 and Ch6 carry the squad across maps. Surviving allies are counted
						// here, before the old map is exited, while the NPC manager still holds
						// the previous map's entities.
						bool isSquadChapter = chapter != null && ( chapter.ChapterType == ChapterType.Ch5 || chapter.ChapterType == ChapterType.Ch6 );

						if (isSquadChapter)
						{
							( GameBase.ptr as DwGame ).ChapterManager.NumSoldiersInSquad = NumAlliedSquadMembers();
						}

						// If the target map is already cached, the manager's exit is called and
						// the cached instance is reused; it is loaded from content only when it is
						// not cached.
						if (GameBase.ptr.MapManager.ContainsKey ( Map.mapToLoad ))
						{
							GameBase.ptr.MapManager.OnExit();
						}

						// Don't reload a previously completed chapter
						if (!GameBase.ptr.MapManager.ContainsKey ( Map.mapToLoad ))
						{
							Map map = null;

							// The content path depends on the name: "Ch8Map1" gives
							// "maps/Dw2/Ch8Map1", "Ch3Map2" in a Ch3 chapter gives
							// "maps/Dw1/Ch3Map2", and a name not starting with "Ch" stays under
							// "maps/".
							string contentManagerString = "maps/" + Map.mapToLoad;

							if (Map.mapToLoad.StartsWith("Ch"))
							{
								if (MapIsDw2(Map.mapToLoad))
								{
									contentManagerString = "maps/Dw2/" + Map.mapToLoad;
								}
								else 
								{
									contentManagerString = "maps/Dw1/" + Map.mapToLoad;
								}
							}

							map = contentManager.Load<Map>( contentManagerString );
					 
							// Naming the map with its key keeps the current-map comparison above
							// and the name checks in InitMapEventManagerFactory consistent.
							map.Name = Map.mapToLoad;
							GameBase.ptr.MapManager.Add( Map.mapToLoad, map );
						}

						// OnSetMap must run first so that CurrentMap is the new map when its event
						// manager is attached.
						GameBase.ptr.MapManager.OnSetMap( Map.mapToLoad );

						InitMapEventManagerFactory( GameBase.ptr.MapManager.CurrentMap );

						// On every squad-chapter map after the first, allies beyond the recorded
						// count are marked for deletion. For example, 3 survivors and 5 spawned
						// allies means the 4th and 5th are deleted. The first maps are skipped so
						// the whole squad starts the chapter.
						if (isSquadChapter && GameBase.ptr.MapManager.CurrentMap.Name != "Ch5Map1" && GameBase.ptr.MapManager.CurrentMap.Name != "Ch6Map1" )
						{
							int count = 0;
							foreach ( Entity entity in GameBase.ptr.EntityManagerContainer[InGamePanel.NpcEntityManagerIndex] )
							{
								if ( entity.Name == MapEventManager.allySquadName )
								{
									count++;

									if (count > ( GameBase.ptr as DwGame ).ChapterManager.NumSoldiersInSquad)
									{
										entity.State.deleteMe(true);
									}
								}
							}
						}
					}
				}

				// reset the current map
				Map.mapToLoad = string.Empty;

				if (updateScreenTransition)
				{
					ScreenTransition();
				}
			}
		}

		/// <summary>
		/// True when the chapter type is after Ch7, or when the name starts with Ch8 to Ch13; for
		/// example, "Ch12Map3" is true and "Ch1Map3" is false.
		/// </summary>
		private bool MapIsDw2( string mapName )
		{
			return ( chapter != null && chapter.ChapterType > ChapterType.Ch7 ) || mapName.StartsWith("Ch8") || mapName.StartsWith("Ch9") || mapName.StartsWith("Ch10") || mapName.StartsWith("Ch11") || mapName.StartsWith("Ch12") || mapName.StartsWith("Ch13");
		}

		void UpdateStorage()
		{
			if (storage != null && storage.done)
			{
				storage = null;
			}
		}

		/// <summary>
		/// The pending map switch is handled before entities and the map manager update, so a
		/// request made during one frame's MapManager.Update is loaded at the start of the next
		/// frame.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			UpdateStorage();
			UpdateMapToLoad();
			GameBase.ptr.EntityManagerContainer.Update(gameTime);
			GameBase.ptr.MapManager.Update(gameTime);
		}

		public override bool DeleteMe()
		{
			return MapManager.State.ChangeToMainMenu == GameBase.ptr.MapManager.state;
		}

		/// <summary>
		/// Input goes to the base screen, then the map manager, then the entity container, and the
		/// first one that handles it wins.
		/// </summary>
		public override bool HandleInput(InputState input)
		{
			if (base.HandleInput(input))
			{
				return true;
			}
			else if (GameBase.ptr.MapManager.HandleInput(input))
			{
				return true;
			}
			else if (GameBase.ptr.EntityManagerContainer.HandleInput(input))
			{
				return true;
			}
			else if (input.IsSelectBack() || input.IsSelectStart() || !GameBase.ptr.IsActive || !input.AnyControllersConnected)
			{
				if (GameBase.ptr.MapManager.CurrentMap != null &&
					GameBase.ptr.MapManager.CurrentMap.MapEventManager != null &&
					GameBase.ptr.MapManager.CurrentMap.MapEventManager.runningCutscene == false &&
					 GameBase.ptr.MapManager.AcceptGameInput())
				{
					GameBase.ptr.AddScreen( new DwOptionsScreen( this.Type() ) );
					return true;
				}
			}

			return false;
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			base.Draw(spriteBatch);
			GameBase.ptr.MapManager.Draw(spriteBatch);
		}

		public override ScreenType Type()
		{
			return ScreenType.ChapterScreen;
		}

		/// <summary>
		/// Removes at most one stored sprite sheet whose key contains "chapter" and differs from
		/// the current map's sheet, since the loop breaks right after the removal. It then loads
		/// the current sheet through the private content manager if it is missing.
		/// </summary>
		void UpdateChapterSpriteSheet( int chapter )
		{
			string currentChapterSheetName = GameBase.ptr.MapManager.CurrentMap.spriteSheetName;
			SpriteSheetDB spriteSheetDatabase = GameBase.ptr.Database.Get(SpriteSheetDB.key ) as SpriteSheetDB;
			foreach( KeyValuePair< string, SpriteSheet > keyValue in spriteSheetDatabase )
			{
				string key = keyValue.Key;
				if ( key.Contains( "chapter" ) && key != currentChapterSheetName )
				{
					// remove old chapter spritesheet
					spriteSheetDatabase.Remove( key );
					break;
				}
			}

			if ( !spriteSheetDatabase.ContainsKey( currentChapterSheetName ) )
			{
				spriteSheetDatabase.Set(currentChapterSheetName, contentManager.Load<SpriteSheet>(currentChapterSheetName));
			}
		}

		/// <summary>
		/// Clears the map's event manager, enables map drawing and stealth, then attaches the event
		/// manager that matches the exact map name. The chapter entry passed is index 0 for Ch1
		/// maps up to 6 for Ch7 maps. A name that matches none leaves MapEventManager null, and
		/// HandleInput then never opens the options screen.
		/// </summary>
		void InitMapEventManagerFactory( Map map )
		{
			GameBase.ptr.MapManager.DrawMap = true;
			map.MapEventManager = null;
			GameBase.ptr.MapManager.EnableStealth = true;
			int ch = 0;

			if ( map.Name == "Ch1Map1" )
			{
				ch = 0;

				map.MapEventManager = new DwMapEventManagerCh1Map1( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );

				// The first map of each chapter resets the injury flag checked on completion and
				// reveals that chapter's achievement.
				GameBase.ptr.MapManager.Player.AwarenessComponentLookup.HasBeenInjured = false;
				GameBase.ptr.AchievementManager.SetRevealed( AchievementType.ThroughCanadian, true );
			}
			else if ( map.Name == "Ch1Map2" )
			{
				ch = 0;
				map.MapEventManager = new DwMapEventManagerCh1Map2( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );
			}
			else if ( map.Name == "Ch1Map3" )
			{
				ch = 0;
				map.MapEventManager = new DwMapEventManagerCh1Map3( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );
			}
			else if ( map.Name == "Ch1Map4" )
			{
				ch = 0;
				map.MapEventManager = new DwMapEventManagerCh1Map4( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );
			}
			else if ( map.Name == "Ch2Map1" )
			{
				ch = 1;
				map.MapEventManager = new DwMapEventManagerCh2Map1( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );

				GameBase.ptr.AchievementManager.SetRevealed( AchievementType.ToTheSource, true );
				GameBase.ptr.MapManager.Player.AwarenessComponentLookup.HasBeenInjured = false;
			}
			else if ( map.Name == "Ch2Map2" )
			{
				ch = 1;
				map.MapEventManager = new DwMapEventManagerCh2Map2( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );
			}
			else if ( map.Name == "Ch2Map3" )
			{
				ch = 1;
				map.MapEventManager = new DwMapEventManagerCh2Map3( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );
			}
			else if ( map.Name == "Ch3Map1" )
			{
				ch = 2;
				map.MapEventManager = new DwMapEventManagerCh3Map1( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );

				GameBase.ptr.AchievementManager.SetRevealed( AchievementType.KristinaChijiwa, true );
				GameBase.ptr.MapManager.Player.AwarenessComponentLookup.HasBeenInjured = false;
			}
			else if ( map.Name == "Ch3Map2" )
			{
				ch = 2;
				map.MapEventManager = new DwMapEventManagerCh3Map2( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );
			}
			else if ( map.Name == "Ch3Map3" )
			{
				ch = 2;
				map.MapEventManager = new DwMapEventManagerCh3Map3( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );
			}
			else if ( map.Name == "Ch3Map4" )
			{
				ch = 2;
				map.MapEventManager = new DwMapEventManagerCh3Map4( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );
			}
			else if ( map.Name == "Ch3Map5" )
			{
				ch = 2;
				map.MapEventManager = new DwMapEventManagerCh3Map5( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );
			}
			else if ( map.Name == "Ch4Map1" )
			{
				ch = 3;
				map.MapEventManager = new DwMapEventManagerCh4Map1( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );

				GameBase.ptr.AchievementManager.SetRevealed( AchievementType.ThroughTheMford, true );
				GameBase.ptr.MapManager.Player.AwarenessComponentLookup.HasBeenInjured = false;
			}
			else if ( map.Name == "Ch4Map2" )
			{
				ch = 3;
				map.MapEventManager = new DwMapEventManagerCh4Map2( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );
			}
			else if ( map.Name == "Ch4Map3" )
			{
				ch = 3;
				map.MapEventManager = new DwMapEventManagerCh4Map3( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );
			}
			else if ( map.Name == "Ch4Map4" )
			{
				ch = 3;
				map.MapEventManager = new DwMapEventManagerCh4Map4( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );
			}
			else if ( map.Name == "Ch5Map1" )
			{
				ch = 4;
				map.MapEventManager = new DwMapEventManagerCh5Map1( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );

				GameBase.ptr.AchievementManager.SetRevealed( AchievementType.PartingOfWays, true );
				GameBase.ptr.MapManager.Player.AwarenessComponentLookup.HasBeenInjured = false;
			}
			else if ( map.Name == "Ch5Map2" )
			{
				ch = 4;
				map.MapEventManager = new DwMapEventManagerCh5Map2( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );
			}
			else if ( map.Name == "Ch5Map3" )
			{
				ch = 4;
				map.MapEventManager = new DwMapEventManagerCh5Map3( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );
			}
			else if ( map.Name == "Ch5Map4" )
			{
				ch = 4;
				map.MapEventManager = new DwMapEventManagerCh5Map4( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );
			}
			else if ( map.Name == "Ch6Map1" )
			{
				ch = 5;
				map.MapEventManager = new DwMapEventManagerCh6Map1( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );

				// This chapter's first map reveals two achievements instead of one.
				GameBase.ptr.AchievementManager.SetRevealed( AchievementType.TheHarder, true );
				GameBase.ptr.AchievementManager.SetRevealed( AchievementType.WithFriendsLikeThese, true );
				GameBase.ptr.MapManager.Player.AwarenessComponentLookup.HasBeenInjured = false;
			}
			else if ( map.Name == "Ch6Map2" )
			{
				ch = 5;
				map.MapEventManager = new DwMapEventManagerCh6Map2( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );
			}
			else if ( map.Name == "Ch6Map3" )
			{
				ch = 5;
				map.MapEventManager = new DwMapEventManagerCh6Map3( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );
			}
			else if ( map.Name == "Ch6Map4" )
			{
				ch = 5;
				map.MapEventManager = new DwMapEventManagerCh6Map4( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );
			}
			else if ( map.Name == "Ch7Map1" )
			{
				ch = 6;
				map.MapEventManager = new DwMapEventManagerCh7Map1( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );

				GameBase.ptr.AchievementManager.SetRevealed( AchievementType.ChasingTheChief, true );
				GameBase.ptr.MapManager.Player.AwarenessComponentLookup.HasBeenInjured = false;
			}
			else if ( map.Name == "Ch7Map2" )
			{
				ch = 6;
				map.MapEventManager = new DwMapEventManagerCh7Map2( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );
			}
			else if ( map.Name == "Ch7Map3" )
			{
				ch = 6;
				map.MapEventManager = new DwMapEventManagerCh7Map3( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );
			}
			else if ( map.Name == "Ch7Map4" )
			{
				ch = 6;
				map.MapEventManager = new DwMapEventManagerCh7Map4( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );
			}
			else if ( map.Name == "Ch7Map5" )
			{
				ch = 6;
				map.MapEventManager = new DwMapEventManagerCh7Map5( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );
			}
			else if ( map.Name == "Ch7Map6" )
			{
				ch = 6;
				map.MapEventManager = new DwMapEventManagerCh7Map6( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );
			}
			else if ( map.Name == "Ch7Map7" )
			{
				ch = 6;
				map.MapEventManager = new DwMapEventManagerCh7Map7( map, ( GameBase.ptr as DwGame ).ChapterManager[ch] );
			}
		}

		/// <summary>
		/// Database keys and display names for player characters; each key pairs with the
		/// description after it.
		/// </summary>
		public static string playerDw1DbKey = "player_Dw1";
		public static string playerDw1Description = "KRISTINA DENTON";
		public static string playerAdamKellerDbKey = "player_adam_keller";
		public static string playerAdamKellerDescription = "ADAM KELLER";
		public static string playerMarkVernerDbKey = "player_mark_verner";
		public static string playerMarkVernerDescription = "MARK VERNER";
		public static string playerAngelDeMarcoDbKey = "player_angel_de_marco";
		public static string playerAngelDeMarcoDescription = "ANGEL DE MARCO";
		public static string playerHansSchwarzerDbKey = "player_hans_schwarzer";
		public static string playerHansSchwarzerDescription = "HANS SCHWARZER";

		/// <summary>
		/// LoadContent uses these two; as public statics they can be reassigned before the screen
		/// loads, whereas OnNextChapter always uses the first pair.
		/// </summary>
		public static string playerDbKey = playerDw1DbKey;
		public static string playerDescription = playerDw1Description;
    }
}
