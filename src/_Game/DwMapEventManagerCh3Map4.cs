/*
 * Scripts a hospital-floor rescue. The constructor randomises the exit passcode, registers
 * examine, computer and TV tile events, and turns every non-player operative into a survivor to
 * escort. Talking to the nurse sends her to the staff-room tile, where OnChangeTile opens that
 * door. Talking to a survivor makes every listed survivor except the nurse follow the player, and
 * followers who reach the escape rectangle are sent on to the player's start tile, where they fade
 * out and advance achievements. The keycard's tooltip shows the passcode the exit keypad asks for,
 * and a correct code adds the exit tiles. Door, nurse and key-holder fields are nulled once spent,
 * which turns off their branches.
 */
using Microsoft.Xna.Framework;
using _Core;
using System;
using System.Collections.Generic;

namespace _Game
{
	public class DwMapEventManagerCh3Map4 : MapEventManager
	{
		const string itemNameExitKeyCard = "itemNameExitKeyCard";
		const string examineBedRickGrimesEventName = "examine_bed_rick_grimes";
		const string examineBedJosephEventName = "examine_bed_joseph";
		/// <summary>
		/// Tile the nurse must stand on for OnChangeTile to open the staff-room door.
		/// </summary>
		readonly Point staffRoomUnlockTile = new Point(27, 12);

		bool playCombatMusic;
		bool givenPlayerHealth;
		/// <summary>
		/// Survivors still to be escorted; entries leave when they reach allyEscapeTile or are
		/// killed.
		/// </summary>
		List<Entity> entityAlliesToSave = new List<Entity>();
		Point allyEscapeTile;
		Rectangle rectangleAllyEscape;
		Entity entityWithExitMapKeyCard;
		Entity entityDoorStaffRoom;
		Entity entityDoorExit;
		Entity entityNurse;
		/// <summary>
		/// Overwritten in the constructor by UIKeyPadPanel.GetRandomPasscode(), so the keycard
		/// tooltip and the keypad read the same value.
		/// </summary>
		int passCode = 9999;

		public DwMapEventManagerCh3Map4(Map _map, Chapter _chapter) : base(_map, _chapter)
		{
			passCode = UIKeyPadPanel.GetRandomPasscode();

			missionTextTitle = "Find out what's going on";
			missionTextInventory = missionTextTitle;

			List<Point> points = new List<Point>();
			points.Clear();
			points.Add(Temp.Point(28, 10));
			AddEventOnEnteredTile("computer1", "USE COMPUTER", OnUseComputer1, points);
			
			points.Clear();
			points.Add(Temp.Point(29, 14));
			points.Add(Temp.Point(24, 13));
			AddEventOnEnteredTile("computer2", "USE COMPUTER", OnUseComputer2, points);

			points.Clear();
			points.Add(Temp.Point(31, 3));
			points.Add(Temp.Point(30, 3));
			AddEventOnEnteredTile(examineBedRickGrimesEventName, "EXAMINE", OnExamineBedRickGrimes, points);

			points.Clear();
			points.Add(Temp.Point(4, 21));
			points.Add(Temp.Point(3, 21));
			AddEventOnEnteredTile(examineBedJosephEventName, "EXAMINE", OnExamineBedJoseph, points);

			points.Clear();
			points.Add(Temp.Point(22, 13));
			AddEventOnEnteredTile("tv1", "WATCH TV", OnWatchTv, points);

			// Survivors are led back to the tile where the player started the map.
			allyEscapeTile = map.playerStartTile;

			// Covers tiles x 18 to 21 and y 16 to 18, since XNA's Rectangle.Contains excludes the
			// right and bottom edges.
			rectangleAllyEscape.X = 18;
			rectangleAllyEscape.Y = 16;
			rectangleAllyEscape.Width = 4;
			rectangleAllyEscape.Height = 3;
			
			entityWithExitMapKeyCard = GameBase.ptr.EntityManagerContainer.FromKey("entityWithExitMapKeyCard");
			entityWithExitMapKeyCard.Flags.Set(EntityFlag.InteractWith, true);

			entityDoorExit = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorExit");
			entityDoorExit.Flags.Set(EntityFlag.Open, false);
			entityDoorExit.Flags.Set(EntityFlag.Door_KeyPad, true);
			entityDoorExit.Description = "HELIPAD";

			entityDoorStaffRoom = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorStaffRoom");
			entityDoorStaffRoom.Flags.Set(EntityFlag.Open, false);
			entityDoorStaffRoom.Description = "STAFF ROOM";

			Entity entityDoorChildrensWard = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorChildrensWard");
			entityDoorChildrensWard.Description = "CHILDREN'S WARD";

			// Each non-player operative becomes a survivor that holds position and wakes for both
			// the player and enemies.
			foreach (Entity entity in GameBase.ptr.EntityManagerContainer[(int)EntityListName.Operative])
			{
				if (entity.IsPlayer() == false)
				{
					entity.Flags.Set(EntityFlag.AwakeCheckIncludePlayer, true);
					entity.Flags.Set(EntityFlag.AwakeChecked, true);
					entity.Flags.Set(EntityFlag.AwakeCheckIncludeEnemy, true);
					entity.Flags.Set(EntityFlag.AIActive, true);
					entity.AIOrder = AIOrder.HoldPosition;

					// When GetInt(3) returns 0 the survivor is infected, with
					// TimeUntilChangeIntoZombie set to 30000.
					if (GameBase.ptr.Rand.GetInt(3) == 0)
					{
						entity.AwarenessComponentLookup.IsInfected = true;
						entity.AwarenessComponentLookup.TimeUntilChangeIntoZombie = 30000;
					}

					entityAlliesToSave.Add(entity);
				}
			}

			// The nurse searches the area instead of holding, ignores allies in awake checks and
			// cannot be infected.
			entityNurse = GameBase.ptr.EntityManagerContainer.FromKey("entityNurse");
			entityNurse.Flags.Set(EntityFlag.AwakeCheckIncludePlayer, true);
			entityNurse.Flags.Set(EntityFlag.AwakeCheckIncludeEnemy, true);
			entityNurse.Flags.Set(EntityFlag.AIActive, true);
			entityNurse.Flags.Set(EntityFlag.AwakeCheckIncludeAllies, false);
			entityNurse.AIOrder = AIOrder.SearchArea;
			entityNurse.AwarenessComponentLookup.CanBeInfected = false;
			entityNurse.Description = "NURSE";
		}

		public override void OnOpenKeyPad(Entity entity)
		{
			// Only the exit door opens a keypad panel; other entities get no panel here.
			if (entity == entityDoorExit)
			{
				mapManager.AddKeyPadPanel(passCode, OnUseKeyPadSuccess, null);
			}
		}

		public void OnUseKeyPadSuccess(object sender, EventArgs args)
		{
			mapManager.RemoveFloatingEntity();

			entityDoorExit.Flags.Set(EntityFlag.Open, true);
			entityDoorExit.Flags.Set(EntityFlag.Door_KeyPad, false);
			// Nulling the door stops OnOpenKeyPad and OnOpenDoor from matching it again.
			entityDoorExit = null;

			// The tiles (23, 23) to (25, 23) become exits only after the correct code.
			exitTiles.Add(new Point(23, 23));
			exitTiles.Add(new Point(24, 23));
			exitTiles.Add(new Point(25, 23));
		}

		public override bool OnChangeTile(Entity entity)
		{
			// The nurse opens the staff room only while the door is still closed and she stands on
			// (27, 12); returning true skips the base handling for that move.
			if (entityNurse == entity &&
				entityDoorStaffRoom != null &&
				entityDoorStaffRoom.IsDoorClosed() &&
				entity.PositionTile == staffRoomUnlockTile)
			{
				// the nurse is here to open the door to safety
				map.OpenDoor(entityDoorStaffRoom, entityNurse);
				// Clearing the door reference makes this branch fire once.
				entityDoorStaffRoom = null;
				entityNurse.PositionToMoveTo = map.MapToWorld(allyEscapeTile);

				missionTextTitle = "Find the key";
				missionTextInventory = missionTextTitle;

				return true;
			}
			else if (entityAlliesToSave.Contains(entity))
			{
				// A following survivor inside rectangleAllyEscape stops following and searches its
				// way to allyEscapeTile.
				if (entity.AIOrder == AIOrder.FollowPlayer &&
					rectangleAllyEscape.Contains(entity.PositionTile))
				{
					// switch allies to go to safety
					entity.AIOrder = AIOrder.SearchArea;
					entity.Flags.Set(EntityFlag.FollowingPlayer, false);
					entity.Flags.Set(EntityFlag.AIActive, true);
					entity.Flags.Set(EntityFlag.AwakeCheckIncludeAllies, false);
					entity.Flags.Set(EntityFlag.AwakeChecked, false);
					entity.PositionToMoveTo = map.MapToWorld(allyEscapeTile);
					// UnusedFlag27 marks a survivor whose heading-to-safety line has played, so
					// each survivor triggers it at most once.
					if (entity.Flags.Get(EntityFlag.UnusedFlag27) == false)
					{
						entity.Flags.Set(EntityFlag.UnusedFlag27, true);

						// When this global voice call returns null, the survivor's own see_enemy
						// voice is played instead.
						if (GameBase.ptr.AudioManager.PlayVoice("vo_player_Dw1_survivor_heading_to_safety") == null)
						{
							entity.PlayVoice(VoiceEvent.see_enemy);
						}
					}
				}

				// Arrival at the escape tile removes the survivor from the portraits and the list,
				// fades it out and advances both achievements.
				if (entity.PositionTile == allyEscapeTile)
				{
					if (entityNurse == entity)
					{
						entity.FadeAndDie();
						entityNurse = null;
					}

					portraitManager.Remove(entity);
					entityAlliesToSave.Remove(entity);
					entity.FadeAndDie();

					GameBase.ptr.AchievementManager.UpdateAchievementProgress(AchievementType.Ch3LookAfterTheCivilians);
					GameBase.ptr.AchievementManager.UpdateAchievementProgress(AchievementType.AllCharacters);
				}

				// Every tile change by a listed survivor returns true here, so base.OnChangeTile
				// is not called for them.
				return true;
			}

			return base.OnChangeTile(entity);
		}

		public override void OnStartConversation(Entity entity)
		{
			if (entityNurse == entity)
			{
				portraitManager.Add(entity);

				conversation.Clear();
				conversation.Add(entity, "They're everywhere! I can't stand it anymore!");
				conversation.Add(player, "Calm down, you should be able to head downstairs and leave the building now...");
				conversation.Add(entity, "I need my car keys from the staff room, then I am going! God help me!");
				conversation.Add(player, "No! Don't open the staff room door! I haven't checked it's safe yet...");

				// OnSpokenToNurse is passed for both callbacks, so either path runs the same
				// follow-up.
				conversation.Start(entity, OnSpokenToNurse, OnSpokenToNurse);
			}
			else if (entityAlliesToSave.Contains(entity) && entityAlliesToSave.Contains(entity))
			{
				entity.Flags.Set(EntityFlag.AwakeCheckIncludeEnemy, false);
				portraitManager.Add(entity);

				conversation.Clear();
				conversation.Add(entity, "Some of us are are hiding on this floor, please show us how to get out!");
				conversation.Add(player, "Ok, follow me to the stairs to the lower floor");
				// The gift line is added only until the health reward has been given.
				if (givenPlayerHealth == false)
				{
					conversation.Add(entity, "Thanks, take this you might find it useful");
				}

				conversation.Start(entity, OnSpokenToSurvivor, OnSpokenToSurvivor);
				return;
			}

			base.OnStartConversation(entity);
		}

		public void OnSpokenToSurvivor(object sender, EventArgs args)
		{
			// Every listed survivor except the nurse is set to join the player, not just the one
			// spoken to.
			foreach (Entity entity in entityAlliesToSave)
			{
				if (entity != entityNurse) // different AI objective for the nurse
				{
					entity.AIOrder = AIOrder.JoinPlayer;
					entity.Flags.Set(EntityFlag.FollowingPlayer, true);
					entity.Flags.Set(EntityFlag.AwakeCheckIncludePlayer, false);
				}
			}

			// The health reward is granted on the first survivor conversation only.
			if (givenPlayerHealth == false)
			{
				givenPlayerHealth = true;
				mapManager.OnPlayerFoundHealth();
			}
		}

		void OnSpokenToNurse(object sender, EventArgs args)
		{
			// The nurse stops waking for the player or enemies while she walks to
			// staffRoomUnlockTile, where OnChangeTile opens the door; combat music and the new
			// mission mark the escort.
			entityNurse.Flags.Set(EntityFlag.AwakeCheckIncludePlayer, false);
			entityNurse.Flags.Set(EntityFlag.AwakeCheckIncludeEnemy, false);
			
			entityNurse.PositionToMoveTo = map.MapToWorld(staffRoomUnlockTile);
			playCombatMusic = true;

			missionTextTitle = "Protect the nurse";
			missionTextInventory = missionTextTitle;
		}

		public override void OnInteract(Entity entity)
		{
			if (entityNurse == entity)
			{
				// Interacting with the nurse clears her reference; while the staff-room door
				// reference still exists, the door is kept closed and she is removed from
				// interaction.
				entityNurse = null;
				if (entityDoorStaffRoom != null)
				{
					entityDoorStaffRoom.Flags.Set(EntityFlag.Open, false);
					RemoveEntityFromInteractionManager(entity);
					return;
				}
			}

			if (entityWithExitMapKeyCard == entity)
			{
				// A passcode of 4821, for example, gives "KEYCARD (passcode : 4821)", which is how
				// the player learns the keypad code.
				string toolTip = "KEYCARD (passcode : " + passCode + ")";
				string spriteTexture = "ui_icon_keycard";
				player.ItemCarrierComponentLookup.Add(itemNameExitKeyCard, "Keycard", toolTip, spriteTexture);
				mapManager.OnPlayerReceivedItem(spriteTexture, toolTip);

				// Nulling the holder means a second interaction falls through to base.OnInteract.
				entityWithExitMapKeyCard = null;
				RemoveEntityFromInteractionManager(entity);
			}
			else
			{
				base.OnInteract(entity);
			}
		}

		public override void OnOpenDoor(Entity entity)
		{
			if (entityDoorStaffRoom == entity)
			{
				entityDoorStaffRoom = null;
			}

			if (entityDoorExit == entity)
			{
				// Opening the exit door takes the keycard out of the player's inventory.
				player.ItemCarrierComponentLookup.Remove(itemNameExitKeyCard);
				entityDoorExit = null;
			}

		}

		public override void OnKilledEntity(Entity entity)
		{
			// The nurse reference is cleared here only when the entity was not in
			// entityAlliesToSave.
			if (entityAlliesToSave.Contains(entity))
			{
				portraitManager.Remove(entity);
				entityAlliesToSave.Remove(entity);
			}
			else if (entityNurse == entity)
			{
				entityNurse = null;
			}

			base.OnKilledEntity(entity);
		}

		public override string MusicName()
		{
			// Switches to the combat track once OnSpokenToNurse sets playCombatMusic.
			if (playCombatMusic == false) return "ZodiacPage_Conv";
			return "ZodiacCore_Combat";
		}

		public void OnUseComputer1(object sender, EventArgs args)
		{
			mapManager.AddComputerPanel("Medical notes by Dr G. Chesterton.\n\nThe building is now in complete lockdown. The infection is now causing quite worrying symptoms amongst some of the infected patients. They are becoming violent and difficult to restrain. Several staff have already been assaulted.",
				"A short time ago the police department arrived and are instructing us to lock patients in their rooms. I am starting to become frightened as I am now beginning to feel these symptoms myself, and I know that if I let the police know they'll lock me in the hospital as well. Will I ever see my wife and daughter again? Please god I need to get away from this place...");
		}

		public void OnUseComputer2(object sender, EventArgs args)
		{
			mapManager.AddEmailPanel("To : All medical staff\n\nWith the ongoing situation you are advised to immediately quarantine any person showing symptoms of the mystery infection. This includes all hospital workers and staff.\n\nHospital manager");
		}

		public void OnWatchTv(object sender, EventArgs args)
		{
			mapManager.AddTvPanel("textures/panels/tv_news_4", "A state of emergency has been declared. The authorities have declared that the army has been mobilized to enforce martial law. All citizens are advised to stay indoors and not leave their houses or places of work until further notice.");
		}

		public void OnExamineBedRickGrimes(object sender, EventArgs args)
		{
			List<string> titles = new List<string>();
			titles.Add(string.Empty);

			List<string> texts = new List<string>();
			texts.Add("To whoever finds this note. I don't know what is happening in this hospital.\n\nI was in a coma and when I awoke the hospital was full of the dead.\n\nI'm going to try and get back to my house to look for my family.\n\nBut first I need to stop this bleeding. Rick.");

			mapManager.AddInformationPanel("textures/panels/ui_blank_panel_very_large", titles, texts);
			GameBase.ptr.AudioManager.PlayVoice("vo_player_Dw1_looks_like_he_wont_be_walking_with_the_dead");
		}

		public void OnExamineBedJoseph(object sender, EventArgs args)
		{
			List<string> titles = new List<string>();
			titles.Add(string.Empty);

			List<string> texts = new List<string>();
			texts.Add("I don't like Steve very much, he isn't my real dad. I just wish my mom was here to look after me but she was sent somewhere. Steve is taking me away from here soon, back to the city.\n\nJoseph Denton");

			mapManager.AddInformationPanel("textures/panels/ui_blank_panel_very_large", titles, texts);
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
		}

		public override void OnExitMapTiles(object sender, EventArgs args)
		{
			// OnUseKeyPadSuccess nulls entityDoorExit, so OnOpenDoor's keycard removal no longer
			// matches that door; the keycard is dropped here before Ch3Map5 is queued.
			player.ItemCarrierComponentLookup.Remove(itemNameExitKeyCard);
			OnExitMap();
		}

		public override void OnExitMap()
		{
			Map.mapToLoad = "Ch3Map5";
		}
	}
}
