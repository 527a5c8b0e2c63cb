/*
 * Scripts the prison-escape map that leads to Ch1Map3. The constructor looks up named entities,
 * sets their flags and descriptions, registers tile-triggered events and exit tiles, and draws a
 * random keypad passcode. From then on the base map event manager calls the overrides here when
 * entities move, are interacted with, talked to, opened or killed. Each override compares the
 * entity with the fields cached in the constructor, and most branches set their field to null once
 * handled so they stop matching. The injured guard's dialogue moves forward through
 * conversationGuard, and each mission step writes missionTextTitle and then calls
 * UpdateMissionTextInventory.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using _Core;

namespace _Game
{
	public class DwMapEventManagerCh1Map2 : MapEventManager
	{	
		/// <summary>
		/// Number of prisoners fetched in the constructor loop, under the keys PrisonerToSave_0 up
		/// to PrisonerToSave_2.
		/// </summary>
		const int NUM_PRISONERS_TO_RESCUE = 3;
		/// <summary>
		/// Used both when the constructor registers the unlock tiles and when OnUnlockCells removes
		/// that event, so the two names always match.
		/// </summary>
		const string EventNameUnlockCells = "unlock_cells";
		/// <summary>
		/// Item key for the security keycard; OnInteract adds it and OnUseKeyPadSuccess removes it,
		/// so both must use this constant.
		/// </summary>
		const string Ch1Map2_keycard = "Ch1Map2_keycard";
		/// <summary>
		/// Item key for the medical supplies key; it is added when the first guard conversation
		/// ends and removed when that door opens.
		/// </summary>
		const string KeyToDoorMedicalSupplies = "KeyToDoorMedicalSupplies";
		
		/// <summary>
		/// Tile (22, 29) that redirected prisoners walk to; stepping onto it makes them fade out
		/// and counts them as rescued.
		/// </summary>
		Point allyEscapeTile;
		/// <summary>
		/// Area a prisoner with no order must stand in to be redirected. The constructor builds it
		/// as X 20, Y 29, width 5, height 6, so with XNA's exclusive right and bottom edges it
		/// covers tiles x 20 to 24 and y 29 to 34.
		/// </summary>
		Rectangle rectangleAllyEscape;
		
		/// <summary>
		/// Entities that give a key or change state when handled; each is set to null after its
		/// handler runs, so a later call with the same entity matches nothing.
		/// </summary>
		Entity entityCorpseWithKeyToGuardOffice = null;
		Entity entityCorpseWithKeyToSecurityCheckpoint = null;
		Entity entityPrisonerInfected = null;
		Entity entityStealthKill = null;
		Entity entityZombieWithKeyToKitchen = null;
		
		Entity entityGuardInjured = null;
		/// <summary>
		/// Doors matched in OnOpenDoor; each branch nulls its field after taking the used key or
		/// showing its help panel.
		/// </summary>
		Entity entityDoorGuardOffice = null;
		Entity entityDoorSecurityCheckpoint = null;
		Entity entityDoorCommonRoom = null;
		Entity entityDoorKitchen = null;
		Entity entityDoorLootHelp = null;
		Entity entityDoorExitMap = null;
		Entity entityDoorMedicalSupplies = null;
		Entity entityDoorStealthKillExample = null;
		
		/// <summary>
		/// Prisoners still to be escorted; an entry leaves the list when it reaches allyEscapeTile
		/// or is killed.
		/// </summary>
		List<Entity> entityAlliesToSave = new List<Entity>();

		/// <summary>
		/// Replaced by a random code in the constructor before any use; the keycard text and the
		/// keypad panel both read it.
		/// </summary>
		int passCode = 9999;		
		
		/// <summary>
		/// Stages of the injured guard's dialogue. OnStartConversation picks lines by the current
		/// stage, and the end-of-conversation callbacks move the stage forward.
		/// </summary>
		enum ConversationGuard
		{
			FirstMeeting,
			WaitingForHealth,
			ReceivedHealth,
			Max,
		};
		ConversationGuard conversationGuard = ConversationGuard.FirstMeeting;

		int numPrisonersRescued = 0;	
		
		/// <summary>
		/// Set once the ordering help panel has been shown, so it is attached to the first prisoner
		/// conversation only.
		/// </summary>
		bool giveOrdersHelpCompleted = false;
		
		public DwMapEventManagerCh1Map2(Map _map, Chapter _chapter) : base(_map, _chapter)
		{
			mapManager.CanAddMap = true;
			mapManager.AllCorpsesAreInteractive = true;
			
		    // Drawn once per map load, so the code printed on the keycard and the one the keypad
		    // checks are always the same.
		    passCode = UIKeyPadPanel.GetRandomPasscode();
			
			List<Point> eventTiles = new List<Point>();
					
			eventTiles.Clear();
			eventTiles.Add(Temp.Point(2, 1));
			eventTiles.Add(Temp.Point(2, 2));
			AddEventOnEnteredTile("tv1", "WATCH TV", OnWatchTv1, eventTiles);
						
			eventTiles.Clear();
			eventTiles.Add(Temp.Point(22, 26));
			eventTiles.Add(Temp.Point(23, 26));
			AddEventOnEnteredTile("tv2", "WATCH TV", OnWatchTv2, eventTiles);
			
			eventTiles.Clear();
			eventTiles.Add(Temp.Point(27, 28));
			AddEventOnEnteredTile("computer", "USE COMPUTER", OnUseComputer, eventTiles);
			
			eventTiles.Clear();
			eventTiles.Add(Temp.Point(29, 29));
			eventTiles.Add(Temp.Point(29, 30));
			AddEventOnEnteredTile(EventNameUnlockCells, "UNLOCK CELLS", OnUnlockCells, eventTiles);
			
			exitTiles.Add(new Point(19, 1)); // Chapter 1, map 3
			exitTiles.Add(new Point(20, 1));
			exitTiles.Add(new Point(21, 1));
			
			allyEscapeTile = new Point(22, 29);
			
			// The escape area reaches two tiles to either side of allyEscapeTile and starts on its
			// row, so (22, 29) gives X 20 and Y 29.
			rectangleAllyEscape.X = allyEscapeTile.X - 2;
			rectangleAllyEscape.Y = allyEscapeTile.Y;
			rectangleAllyEscape.Width = 5;
			rectangleAllyEscape.Height = 6;

			// Guard office entities
			entityCorpseWithKeyToGuardOffice = GameBase.ptr.EntityManagerContainer.FromKey("entityCorpseWithKeyToGuardOffice");
			entityCorpseWithKeyToGuardOffice.Flags.Set(EntityFlag.Interactive);
			
			entityDoorLootHelp = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorLootHelp");
			
			// Each prisoner starts with a Follow order, ignores line of sight and can be talked
			// to. Talking to any one of them later switches every remaining one to waiting.
			for (int i=0; i<NUM_PRISONERS_TO_RESCUE; i++)
			{
				Entity entityPrisonerToSave = GameBase.ptr.EntityManagerContainer.FromKey("PrisonerToSave_" + i.ToString());
				
				entityPrisonerToSave.Flags.Set(EntityFlag.AI_IgnoreLineOfSight);
				entityPrisonerToSave.Flags.Set(EntityFlag.Conversation);
				entityPrisonerToSave.AIOrder = AIOrder.Follow;
				entityAlliesToSave.Add(entityPrisonerToSave);
			}
			
			// The sick inmate is flagged as an aggressive ally and is already infected, with a
			// very long change timer. Its conversation callback shortens that timer so that it
			// turns.
			entityPrisonerInfected = GameBase.ptr.EntityManagerContainer.FromKey("PrisonerInfected");
			entityPrisonerInfected.Flags.Set(EntityFlag.AI_Aggressive);
			entityPrisonerInfected.Flags.Set(EntityFlag.AI_IgnoreLineOfSight);
			entityPrisonerInfected.Flags.Set(EntityFlag.Ally);
			entityPrisonerInfected.Flags.Set(EntityFlag.Conversation);
			entityPrisonerInfected.Description = "SICK INMATE";
			entityPrisonerInfected.AwarenessComponentLookup.IsInfected = true;			
			entityPrisonerInfected.AwarenessComponentLookup.TimeUntilChangeIntoZombie = 60000000;

			// Security checkpoint entities
			entityCorpseWithKeyToSecurityCheckpoint = GameBase.ptr.EntityManagerContainer.FromKey("entityCorpseWithKeyToSecurityCheckpoint");
			entityCorpseWithKeyToSecurityCheckpoint.Flags.Set(EntityFlag.Interactive);            
            entityCorpseWithKeyToSecurityCheckpoint.StartFlashing(1000);
            
            // Key to guard office
            entityDoorGuardOffice = GameBase.ptr.EntityManagerContainer.FromKey("DoorGuardOffice");
            // Doors start with the Lock flag cleared. The flag is set again when the matching key
            // is handed over, the same value UnlockCellDoors(true) gives the cell doors.
            entityDoorGuardOffice.Flags.Set(EntityFlag.Lock, false);
            entityDoorGuardOffice.Description = "GUARD OFFICE";
			
			// Medical supplies
            entityDoorMedicalSupplies = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorMedicalSupplies");
            entityDoorMedicalSupplies.Flags.Set(EntityFlag.Lock, false);
            entityDoorMedicalSupplies.Description = "MEDICAL SUPPLIES";
			
			// Security door
			entityDoorSecurityCheckpoint = GameBase.ptr.EntityManagerContainer.FromKey("DoorSecurityCheckpoint");
            entityDoorSecurityCheckpoint.Flags.Set(EntityFlag.Lock, false);
            // The security door is also flagged as keypad-operated, and OnOpenKeyPad answers it
            // with the passcode panel.
            entityDoorSecurityCheckpoint.Flags.Set(EntityFlag.Keypad);
            entityDoorSecurityCheckpoint.Description = "SECURITY DOOR";
			
			// Common area entities
			entityDoorCommonRoom = GameBase.ptr.EntityManagerContainer.FromKey("DoorCommonRoom");
            entityDoorCommonRoom.Flags.Set(EntityFlag.Lock, false);
            entityDoorCommonRoom.Description = "COMMON ROOM";
			
			entityDoorKitchen = GameBase.ptr.EntityManagerContainer.FromKey("DoorKitchen");
            entityDoorKitchen.Flags.Set(EntityFlag.Lock, false);
			entityDoorKitchen.Description = "KITCHEN";
			
			entityDoorExitMap = GameBase.ptr.EntityManagerContainer.FromKey("DoorExitMap");
            entityDoorExitMap.Flags.Set(EntityFlag.Lock, false);
			
			entityDoorStealthKillExample = GameBase.ptr.EntityManagerContainer.FromKey("DoorStealthKill");
			
			// Lock the steel cell doors until fire alarm rings
			UnlockCellDoors(false);
			
			entityStealthKill = GameBase.ptr.EntityManagerContainer.FromKey("stealthKill");
			// Made non-allied and interactive; in OnInteract, interacting with it hands over the
			// common room key.
			entityStealthKill.Flags.Set(EntityFlag.Ally, false);
			entityStealthKill.Flags.Set(EntityFlag.Interactive);
			
			entityZombieWithKeyToKitchen = GameBase.ptr.EntityManagerContainer.FromKey("ZombieWithKeyToKitchen");
			entityZombieWithKeyToKitchen.Flags.Set(EntityFlag.Interactive);
			
			// Meeting with the injured guard
			entityGuardInjured = GameBase.ptr.EntityManagerContainer.FromKey("GuardHiding");
            entityGuardInjured.AIOrder = AIOrder.Follow;
			// Starts 10 hit points down. The WaitingForHealth branch of OnStartConversation uses
			// IsInjured to choose between asking again and handing over the exit key.
			entityGuardInjured.AwarenessComponentLookup.HitPoints -= 10;
			entityGuardInjured.Flags.Set(EntityFlag.AI_IgnoreLineOfSight);
			entityGuardInjured.Flags.Set(EntityFlag.AI_Wait, false);
			entityGuardInjured.Flags.Set(EntityFlag.Conversation);
			entityGuardInjured.Description = "INJURED GUARD";
            
			missionTextTitle = "Escape the prison";
            // The inventory mission text only mirrors the title, so it has to be refreshed after
            // each title change.
            UpdateMissionTextInventory();
			// In tutorial mode stealth starts disabled and is switched on only when the
			// stealth-kill example door is opened.
			mapManager.EnableStealth = !GameBase.ptr.Tutorial;
		}
		
		/// <summary>
		/// Copies the current title into the inventory mission text; called after every change of
		/// missionTextTitle.
		/// </summary>
		void UpdateMissionTextInventory()
		{
			missionTextInventory = missionTextTitle;
		}
		
		/// <summary>
		/// Writes the given value to the Lock flag of every obstacle whose name starts with
		/// door_bars_. The constructor passes false to keep the cells shut, and OnUnlockCells
		/// passes true.
		/// </summary>
		void UnlockCellDoors(bool flag)
		{
			foreach(Entity entity in GameBase.ptr.EntityManagerContainer[(int) EntityManagerType.Obstacles])
			{
				if(entity.Name.StartsWith("door_bars_"))
				{
					entity.Flags.Set(EntityFlag.Lock, flag);
				}
			}
		}
		#region Entity Specific changes
		/// <summary>
		/// Base handling runs first and wins if it returns true. For a tracked prisoner this
		/// returns true whether or not anything changed, and other entities fall through to false.
		/// </summary>
		public override bool OnChangeTile(Entity entity)
		{
			if(base.OnChangeTile(entity))
			{
				return true;
			}
			if(entityAlliesToSave.Contains(entity))
			{
				// Only prisoners with no order are redirected, so waiting or following ones inside
				// the area are left alone. A redirected prisoner loses its portrait and Ally flag,
				// turns aggressive and heads for the escape tile.
				if(entity.AIOrder == AIOrder.None && rectangleAllyEscape.Contains(entity.PositionTile))
				{
					portraitManager.Remove(entity);

					entity.AIOrder = AIOrder.MoveTo;
					entity.Flags.Set(EntityFlag.AI_Wait, false);
					entity.Flags.Set(EntityFlag.AI_Aggressive);
					entity.Flags.Set(EntityFlag.Ally, false);
					entity.PositionToMoveTo = map.MapToWorld(allyEscapeTile);
					// AI_SpeechGuiding marks that this prisoner's guiding line has already played,
					// so it plays once per prisoner. The generic voice event is the fallback when
					// the specific clip returns null.
					if (!entity.Flags.Get(EntityFlag.AI_SpeechGuiding))
					{
						entity.Flags.Set(EntityFlag.AI_SpeechGuiding);
						if (GameBase.ptr.AudioManager.PlayVoice("vo_player_Dw1_survivor_heading_to_safety") == null)
						{
							entity.PlayVoice(VoiceEvent.TellingPlayerGoSomewhere);
						}
					}
					UpdateMissionTextInventory();
				}
				// Checked apart from the redirect test, so any prisoner on the escape tile is
				// rescued whatever its order. A prisoner with no order that steps straight onto
				// (22, 29) is redirected and rescued in the same call.
				if(entity.PositionTile == allyEscapeTile)
				{
					entity.FadeAndDie();
					entityAlliesToSave.Remove(entity);
					numPrisonersRescued += 1;
					// Both collect achievements advance by one step per rescued prisoner.
					GameBase.ptr.AchievementManager.UpdateAchievementProgress(AchievementType.Collect1);
					GameBase.ptr.AchievementManager.UpdateAchievementProgress(AchievementType.Collect3);
				}
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// The named key holders are checked before the generic corpse rule. Each one is nulled and
		/// removed from interaction after looting, so it hands over its item once.
		/// </summary>
		public override void OnInteract(Entity entity)
		{
			if(entity == entityCorpseWithKeyToSecurityCheckpoint)
			{
                // The description embeds the random passcode; a code of 4821, for example, is
                // shown as KEYCARD (passcode : 4821).
                string desc = "KEYCARD (passcode : " + passCode.ToString() + ")";
                string image = "ui_icon_keycard";
				player.ItemCarrierComponentLookup.Add(Ch1Map2_keycard, "Keycard", desc, image);
                mapManager.OnPlayerReceivedItem(image, desc);
				
				entityCorpseWithKeyToSecurityCheckpoint = null;
				RemoveEntityFromInteractionManager(entity);
				return;
			}
			if(entity == entityCorpseWithKeyToGuardOffice)
			{
                string desc = "Key to guard office";
				player.ItemCarrierComponentLookup.Add("KeyGuardOfficeKey", "Key", desc, "ui_icon_key");
				entityCorpseWithKeyToGuardOffice = null;
				
				// Setting the door's Lock flag here pairs with the constructor clearing it: the
				// door changes state only once the key is in the inventory.
				entityDoorGuardOffice.Flags.Set(EntityFlag.Lock);
				mapManager.OnPlayerReceivedKey(desc);
				
				RemoveEntityFromInteractionManager(entity);
				return;
			}
			if(entity == entityStealthKill)
			{
				string desc = "Key to common room";
				player.ItemCarrierComponentLookup.Add("CommonRoomKey", "Key", desc, "ui_icon_key");
				entityStealthKill = null;

				entityDoorCommonRoom.Flags.Set(EntityFlag.Lock);
				mapManager.OnPlayerReceivedKey(desc);
				
				RemoveEntityFromInteractionManager(entity);
				return;
			}
			if(entity == entityZombieWithKeyToKitchen)
			{
				string desc = "Key to kitchen";
				player.ItemCarrierComponentLookup.Add("KitchenKey", "Key", desc, "ui_icon_key");
				entityZombieWithKeyToKitchen = null;
				
				entityDoorKitchen.Flags.Set(EntityFlag.Lock);
				mapManager.OnPlayerReceivedKey(desc);
				
				RemoveEntityFromInteractionManager(entity);
				return;
			}
			// Any other corpse of a former ally gives the laser sight if that call succeeds,
			// otherwise the knife. When both calls return false, the base handler takes over.
			if(entity.IsCorpse() && entity.WasAlly())
			{
				if(GiveLaserSightToPlayer())
				{
					RemoveEntityFromInteractionManager(entity);
					return;
				}
                if (GiveKnifeToPlayer())
                {
                    RemoveEntityFromInteractionManager(entity);
                    return;
                }
			}
			base.OnInteract(entity);
		}
		
		public override void OnOpenKeyPad(Entity entity)
		{
			// Only the security door opens a keypad panel. The panel checks input against
			// passCode, and OnUseKeyPadSuccess is its success callback.
			if(entity == entityDoorSecurityCheckpoint)
			{
				mapManager.AddKeyPadPanel(passCode, OnUseKeyPadSuccess, null);
			}
		}
		
		public override void OnOpenDoor(Entity entity)
		{
			// The chain is else-if, so one branch at most runs per call. Each branch either takes
			// the matching key or shows a one-off help panel, then nulls the door field.
			if(entityDoorMedicalSupplies == entity)
			{
				player.ItemCarrierComponentLookup.Remove(KeyToDoorMedicalSupplies);
				entityDoorMedicalSupplies = null;
			}
			else if(entityDoorGuardOffice == entity)
			{
				player.ItemCarrierComponentLookup.Remove("KeyGuardOfficeKey");
				entityDoorGuardOffice = null;
			}
			else if(entityDoorSecurityCheckpoint == entity)
			{
				// The keycard is taken in OnUseKeyPadSuccess, not here, and that callback also
				// nulls this field.
				entityDoorSecurityCheckpoint = null;
			}
			else if(entityDoorCommonRoom == entity)
			{
				player.ItemCarrierComponentLookup.Remove("CommonRoomKey");
				entityDoorCommonRoom = null;
			}
			else if(entityDoorKitchen == entity)
			{
				player.ItemCarrierComponentLookup.Remove("KitchenKey");
				entityDoorKitchen = null;
			}
			else if(entityDoorExitMap == entity)
			{
				player.ItemCarrierComponentLookup.Remove("KeyExitMap");
				entityDoorExitMap = null;
			}
			else if(entityDoorStealthKillExample == entity)
			{
				mapManager.AddHelpPanel("textures/panels/ui_blank_panel_large", string.Empty, StringHelper.Wrap("Stealth kills\n\nPress DPAD LEFT for stealth mode, DPAD RIGHT for normal. You will make less sound when moving, allowing you to sneak up behind enemies and kill them. Zombies are attracted by sounds such as gunfire.", 35));
				entityDoorStealthKillExample = null;
				// Turns stealth on even when the constructor left it off for tutorial mode.
				mapManager.EnableStealth = true;
			}
			else if(entityDoorLootHelp == entity)
			{
				mapManager.AddHelpPanel("textures/panels/ui_blank_panel_large", string.Empty, StringHelper.Wrap("Ammunition boxes contain all kinds of ammunition.\n\nYou must complete the subgame to unlock them.\n\nIf you fail they can no longer be opened.", 35));
				entityDoorLootHelp = null;
			}
		}
		
		public override void OnStartConversation(Entity entity)
		{
			if(entityAlliesToSave.Contains(entity))
			{
				portraitManager.Add(entity);		
				conversation.Clear();
				conversation.Add(entity, "Some of us are trapped in the cells, please show us how to get out!");
				conversation.Add(player, "Ok, follow me to the solitary confinement block. It's where I just came from; you'll be safe down there...");
				// The ordering help is attached only until OnGivingOrdersHelp has run; later
				// prisoner conversations start with no callback.
				if(giveOrdersHelpCompleted == false)
				{
					conversation.Start(entity, OnGivingOrdersHelp);
				}
				else
				{
					conversation.Start(entity, null);
				}
				
				// Each prisoner can be talked to once.
				entity.Flags.Set(EntityFlag.Conversation, false);

				// Talking to one prisoner makes every remaining one wait and drop the
				// line-of-sight override, not only the speaker.
				foreach (Entity prisonerToSave in entityAlliesToSave)
				{
					prisonerToSave.AIOrder = AIOrder.Wait;
					prisonerToSave.Flags.Set(EntityFlag.AI_Wait);
					prisonerToSave.Flags.Set(EntityFlag.AI_IgnoreLineOfSight, false);
				}
			}
			else if(entityPrisonerInfected == entity)
			{
				conversation.Clear();
				conversation.Add(entityPrisonerInfected, "I don't feel well...");
				conversation.Add(entityPrisonerInfected, "Arrrrgghhhh!");
				
				conversation.Start(entityPrisonerInfected, OnPrisonerTurnsIntoZombie, OnPrisonerTurnsIntoZombie);
				
				entityPrisonerInfected.Flags.Set(EntityFlag.Conversation, false);
                entityPrisonerInfected.Flags.Set(EntityFlag.AI_IgnoreLineOfSight, false);
			}
			else if(entityGuardInjured == entity)
			{
				conversation.Clear();
				
				// FirstMeeting moves to WaitingForHealth through its end callback.
				// WaitingForHealth checks IsInjured: while the guard is still injured he asks
				// again, and once healed he hands over the exit key and the stage becomes
				// ReceivedHealth. ReceivedHealth and any other value get the fixed refusal line.
				switch (conversationGuard)
				{
					case ConversationGuard.FirstMeeting:
                        conversation.Add(entityGuardInjured, "Close the door, you might let some of them in here!");
                        conversation.Add(player, "Don't worry, I killed the ones out there. Listen, I need to escape, can you help me?");
                        conversation.Add(entityGuardInjured, "You should get to the hospital wing, I can see that you've been infected!");
                        conversation.Add(entityGuardInjured, "Here's a key... bring some medicine and heal my wounds.");
						conversation.Start(entityGuardInjured, OnGuardHidingEndConversationAskForHelp, OnGuardHidingEndConversationAskForHelp);
						break;
						
					case ConversationGuard.WaitingForHealth:
						if(entityGuardInjured.AwarenessComponentLookup.IsInjured())
						{
							// Holding item_health changes only the line spoken. No callback runs
							// and the stage stays WaitingForHealth until the guard is no longer
							// injured.
							if(player.ItemCarrierComponentLookup.ContainsKey("item_health"))
							{
	                            conversation.Add(entityGuardInjured, "Thank god... Quick, give me the medicine...");
								conversation.Start(entityGuardInjured);
							}
							else
							{
								conversation.Add(entityGuardInjured, "Get me some medicine and heal my wounds. Then I'll help you.");
								conversation.Start(entityGuardInjured, OnGuardWaitingForHelp, OnGuardWaitingForHelp);
							}
						}
						else
						{
							entityGuardInjured.Description = "GUARD";
                            conversation.Add(entityGuardInjured, "Here's the key you need to get to the medical wing, though you are crazy to try and escape. You'll die!");
							conversation.Add(player, "I was due to be executed today. Every minute I draw breath is a bonus from now on...");
							conversation.Start(entityGuardInjured, OnGuardHidingEndConversationReceivedHelp, OnGuardHidingEndConversationReceivedHelp);
						}
						
						break;
						
					default:
						conversation.Add(entityGuardInjured, "I'm staying here. It's too dangerous out there!");
						conversation.Start(entityGuardInjured, null);
						break;
				}
			}
			else
			{
				base.OnStartConversation(entity);
			}
		}
		
		public void OnGuardWaitingForHelp(object sender, EventArgs args)
		{
			entityGuardInjured.Flags.Set(EntityFlag.AI_IgnoreLineOfSight);
		}
		/// <summary>
		/// Runs when the first guard conversation ends. It gives the medical supplies key and sets
		/// that door's Lock flag, moves the dialogue to WaitingForHealth, and points the mission
		/// text at the health pack.
		/// </summary>
		public void OnGuardHidingEndConversationAskForHelp(object sender, EventArgs args)
		{
            mapManager.AddHelpPanel("textures/panels/ui_blank_panel_large", string.Empty, StringHelper.Wrap("Restoring health\n\nIf you have health packs in your inventory you can heal allies as well as yourself. Press B to heal yourself.", 35));

			string desc = "Key to medical supplies room";
			player.ItemCarrierComponentLookup.Add(KeyToDoorMedicalSupplies, "Key", desc, "ui_icon_key");
			entityDoorMedicalSupplies.Flags.Set(EntityFlag.Lock);
			mapManager.OnPlayerReceivedKey(desc);

			entityGuardInjured.Flags.Set(EntityFlag.AI_IgnoreLineOfSight);
			conversationGuard = ConversationGuard.WaitingForHealth;
			missionTextTitle = "Find a health pack for the guard";
            UpdateMissionTextInventory();
		}
		/// <summary>
		/// The hospital wing key and the exit door's Lock flag are given only here, after the guard
		/// has been found no longer injured.
		/// </summary>
		public void OnGuardHidingEndConversationReceivedHelp(object sender, EventArgs args)
		{
			conversationGuard = ConversationGuard.ReceivedHealth;

			string desc = "Key to hospital wing";
			player.ItemCarrierComponentLookup.Add("KeyExitMap", "Key", desc, "ui_icon_key");
			entityDoorExitMap.Flags.Set(EntityFlag.Lock);
			mapManager.OnPlayerReceivedKey(desc);

			entityGuardInjured.Flags.Set(EntityFlag.AI_IgnoreLineOfSight);
			missionTextTitle = "Go to hospital wing";
            UpdateMissionTextInventory();
		}

		/// <summary>
		/// Drops a killed prisoner from the rescue list and forgets a killed infected inmate, so
		/// later comparisons no longer match the dead entity.
		/// </summary>
		public override void OnKilledEntity(Entity entity)
		{
			if(entityAlliesToSave.Contains(entity))
			{
				entityAlliesToSave.Remove(entity);
			}
			else if(entityPrisonerInfected == entity)
			{
				entityPrisonerInfected = null;
			}
			base.OnKilledEntity(entity);
		}
		
		public override string MusicName()
		{
			return "DordaVel_Ambient";
		}
		#endregion

		#region Update
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
		}
		#endregion
		#region Scenario Specific
		/// <summary>
		/// Cuts the constructor's change timer of 60000000 down to 500, then forgets the inmate so
		/// that OnKilledEntity no longer treats it specially.
		/// </summary>
		public void OnPrisonerTurnsIntoZombie(object sender, EventArgs args)
		{
			entityPrisonerInfected.AwarenessComponentLookup.TimeUntilChangeIntoZombie = 500;
			entityPrisonerInfected = null;
		}
		#endregion
		#region Speech Events
		public void OnGivingOrdersHelp(object sender, EventArgs args)
		{
            mapManager.AddHelpPanel("textures/panels/ui_blank_panel_large", string.Empty, StringHelper.Wrap("You can give orders to some friendly characters by using the interaction button A, such as WAIT or FOLLOW.", 35));
			// Marks the help as shown so OnStartConversation stops attaching it.
			giveOrdersHelpCompleted = true;
		}
		#endregion

		#region Interactions
		public void OnWatchTv1(object sender, EventArgs args)
		{
			mapManager.AddTvPanel("textures/panels/tv_news_1", "Reports are coming in of a major disturbance at the local state prison. Eyewitness reports say that a riot is in progress, and the prison guards are fighting battles against the inmates. There are also reports of national guard vehicles en route to the facility.");
		}
		
		public void OnWatchTv2(object sender, EventArgs args)
		{
			mapManager.AddTvPanel("textures/panels/tv_military", "This is the United States Army advising all citizens to avoid the area surrounding the state prison. Be advised that the situation is under control, there is no cause for alarm.");
		}
		
		public void OnUseComputer(object sender, EventArgs args)
		{
            List<string> textItems = new List<string>() {
                "ABOVE TOP SECRET\n\nTest subjects have been shown to develop aggressive traits quickly following infection. They appear to have reverted to an animalistic nature, losing high level intelligence and speech. They have no sense of self preservation and their only motivation appears to be to attack living humans. They are essentially \"dead\" and there is no known way to revert their state.",
                "They have limited awareness and motor skills. Slowly moving to attack nearest target, ignoring other infected subjects. This is the most common manifestation of the infection, although other traits have been known to develop over time.",
                "More developed strains of the infection allow the subject to turn green and vomit toxic substances. They are therefore able to cause damage at longer distances, without having to be close to their target.",
                "If the toxic substances build up within the subject they appear a reddish color and can become explosive. When the subject explodes all persons within range of the subject will be damaged.",
                "It has been observed that subjects with most developed strains of the infection are able exhibit more advanced intelligence. They are able to open doors, climb ladders and hunt together in co-ordinated groups.\n\nWith no sense of self-preservation and a single motivation; to kill their enemies; their potential military use is obvious."};

            // Handed to the computer panel together with the text pages, with icon paths in
            // matching order.
            List<string> iconItems = new List<string>()
			{
                string.Empty,
                "textures/panels/zombie",
                "textures/panels/zombie_green",
                "textures/panels/zombie_red",
                string.Empty,
                string.Empty
			};
			mapManager.AddComputerPanel(iconItems, textItems);
		}
		
		public void OnUnlockCells(object sender, EventArgs args)
		{
			// Removing the tile event first means the alarm sounds and the cells unlock once, even
			// if the switch tiles are entered again.
			RemoveEventOnEnteredTile(EventNameUnlockCells);
			
			UnlockCellDoors(true);		
			GameBase.ptr.AudioManager.PlaySound("fire_alarm_with_fade_out");
			mapManager.RemoveFloatingEntity();
		}
		
		public void OnUseKeyPadSuccess(object sender, EventArgs args)
		{
			mapManager.RemoveFloatingEntity();
			// Takes the keycard, sets the security door's Lock flag and drops its keypad flag.
			// Nulling the field then stops both OnOpenKeyPad and OnOpenDoor from matching this
			// door.
			player.ItemCarrierComponentLookup.Remove(Ch1Map2_keycard);
			entityDoorSecurityCheckpoint.Flags.Set(EntityFlag.Lock);
			entityDoorSecurityCheckpoint.Flags.Set(EntityFlag.Keypad, false);
			entityDoorSecurityCheckpoint = null;
		}
		#endregion
		
		#region Misc
        /// <summary>
        /// Stepping onto the exit tiles (19 to 21, row 1) leads to the same map change as calling
        /// OnExitMap directly.
        /// </summary>
        public override void OnExitMapTiles(object sender, EventArgs args)
        {
			OnExitMap();
        }
		
		/// <summary>
		/// Queues Ch1Map3 as the next map through the static Map.mapToLoad.
		/// </summary>
		public override void OnExitMap()
		{
			Map.mapToLoad = "Ch1Map3";
		}
		#endregion
	}
}
