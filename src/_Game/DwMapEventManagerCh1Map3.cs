/*
 * Scripts one map's story. The constructor registers tile-triggered TV and computer panels, looks
 * up the named doctor, infected guard, door and loot entities, and sets their flags. A doctor
 * escort then runs through the conversationDoctor stage: StartConversationDoctor builds the
 * dialogue for the current stage, its callbacks advance the stage, flags, move targets and mission
 * text, and OnChangeTile stops the doctor when he reaches the tile for that stage. Loot entities
 * and the key-carrying zombie pay out once through OnInteract, and each key-locked door accepts
 * keys only after its key is handed out. The exit tiles set the next map to load.
 */
using System;
using System.Collections.Generic;
using _Core;
using Microsoft.Xna.Framework;

namespace _Game
{
	public class DwMapEventManagerCh1Map3 : MapEventManager
	{
		/// <summary>
		/// Inventory item names for the two keys. The same constant is used to add each key and to
		/// remove it in OnOpenDoor, so both sides must keep the same value.
		/// </summary>
		private const string	itemNameKeyHospital = "itemNameKeyHospital";
		private const string	itemNameKeyArmoury = "itemNameKeyArmoury";

		/// <summary>
		/// Position in the doctor's dialogue. It moves from FirstMeeting to FirstGuardOfficeDoor in
		/// OnSpokenToDoctorFirstMeeting, to WaitingAtGuardOfficeDoor in OnOpenDoorGuardArea, to
		/// VaccineConversation in OnGoToVaccine, and then to AfterVaccineConversation. Invalid is
		/// never assigned in this class.
		/// </summary>
		private enum conversationDoctorStages
		{
			FirstMeeting = 0,
			FirstGuardOfficeDoor = 1,
			WaitingAtGuardOfficeDoor = 2,
			VaccineConversation = 3,
			AfterVaccineConversation = 4,
			Invalid = 5
			
		};
		
		/// <summary>
		/// Map tiles the doctor is sent to. OnChangeTile compares his tile with these by exact
		/// equality, so a move target must be the world position of the same tile.
		/// </summary>
		private Point unlockDoorGuardAreaTile;
		private Point vaccineTile;
		
		private Entity entityDoctor;
		private Entity entityGuardInfected;
		
		/// <summary>
		/// Door fields are set to null once their door has been opened or used, so later equality
		/// checks against them no longer match.
		/// </summary>
		private Entity entityDoorUnlockedByC4;
		private Entity entityDoorFalseExit;
		private Entity entityDoorHospital;
		private Entity entityDoorGuardArea;
		private Entity entityDoorInfectedGuard;
		private Entity entityDoorArmoury;
		
		/// <summary>
		/// The loot entities are also nulled after their first use, which makes each reward in
		/// OnInteract a one-time grant.
		/// </summary>
		private Entity entityZombieWithKeyToHospital;
		
		private Entity entityCorpseWithShotgun1;
		private Entity entityCorpseWithShotgun2;
		private Entity entityCorpseWithC4Explosive;
		private Entity entityCorpseWithMP5;
		
		/// <summary>
		/// As a field it starts at FirstMeeting, the enum's zero value.
		/// </summary>
		private conversationDoctorStages conversationDoctor;
		
		public DwMapEventManagerCh1Map3 (Map _map, Chapter _chapter)
			: base (_map, _chapter)
		{
			// The three top-row tiles are the map exits. OnExitMapTiles below passes them on to
			// OnExitMap.
			exitTiles.Add (Temp.Point (1, 1));
			exitTiles.Add (Temp.Point (2, 1));
			exitTiles.Add (Temp.Point (3, 1));
			
			
			// One list is reused for every registration, and Clear runs before each group so each
			// call is handed only its own two tiles.
			List<Point> onEnteredPoints = new List<Point>();
			
			onEnteredPoints.Clear ();
			onEnteredPoints.Add (Temp.Point (6, 6));
			onEnteredPoints.Add (Temp.Point (7, 6));
			AddEventOnEnteredTile ("tv", "WATCH TV", new EventHandler (OnWatchTv), onEnteredPoints);
			
			onEnteredPoints.Clear ();
			onEnteredPoints.Add (Temp.Point (40, 5));
			onEnteredPoints.Add (Temp.Point (41, 5));
			AddEventOnEnteredTile ("computer", "USE COMPUTER", new EventHandler (OnUseComputer), onEnteredPoints);
			
			onEnteredPoints.Clear ();
			onEnteredPoints.Add (Temp.Point (46, 17));
			onEnteredPoints.Add (Temp.Point (47, 17));
			AddEventOnEnteredTile ("computer2", "USE COMPUTER", new EventHandler (OnUseComputer2), onEnteredPoints);
			
			
			unlockDoorGuardAreaTile = Temp.Point (19, 10);
			vaccineTile = Temp.Point (11, 2);
			
			entityZombieWithKeyToHospital = GameBase.ptr.EntityManagerContainer.FromKey ("ZombieWithKeyToHospital");
			// Marked to interact on Enter so that the player's interaction reaches OnInteract,
			// where the hospital key is handed over.
			entityZombieWithKeyToHospital.Flags.Set (EntityFlag.InteractsWithEnter, true);
			
			entityCorpseWithShotgun1 = GameBase.ptr.EntityManagerContainer.FromKey ("entityCorpseWithShotgun1");
			entityCorpseWithShotgun2 = GameBase.ptr.EntityManagerContainer.FromKey ("entityCorpseWithShotgun2");
			entityCorpseWithC4Explosive = GameBase.ptr.EntityManagerContainer.FromKey ("entityCorpseWithC4Explosive");
			entityCorpseWithMP5 = GameBase.ptr.EntityManagerContainer.FromKey ("entityCorpseWithMP5");
			
			entityDoctor = GameBase.ptr.EntityManagerContainer.FromKey ("Doctor");
			// The doctor starts with conversation disabled and the quest-invincibility flag on.
			// The stage callbacks later turn both flags on and off.
			entityDoctor.AIOrder = AIOrder.Complex;
			entityDoctor.Flags.Set (EntityFlag.DisableConversation, true);
			entityDoctor.Flags.Set (EntityFlag.InteractsWithWeapons, false);
			entityDoctor.Flags.Set (EntityFlag.InvinceableUntilQuestGiven, true);
			entityDoctor.Flags.Set (EntityFlag.DisableMapScrolling, true);
			entityDoctor.Flags.Set (EntityFlag.ExcludeFromCredits, false);
			entityDoctor.Flags.Set (EntityFlag.ClearRouteBlockers, true);
			entityDoctor.Description = "DOCTOR";
			
			entityGuardInfected = GameBase.ptr.EntityManagerContainer.FromKey ("GuardInfected");
			entityGuardInfected.Flags.Set (EntityFlag.DisableConversation, true);
			entityGuardInfected.Flags.Set (EntityFlag.InteractsWithWeapons, false);
			entityGuardInfected.Flags.Set (EntityFlag.InvinceableUntilQuestGiven, true);
			entityGuardInfected.Flags.Set (EntityFlag.DisableMapScrolling, true);
			entityGuardInfected.Flags.Set (EntityFlag.ExcludeFromCredits, false);
			
			// The guard starts infected, so OnStartConversation routes to the infected dialogue
			// until OnVaccinated has run.
			entityGuardInfected.AwarenessComponentLookup.IsInfected = true;
			entityGuardInfected.AwarenessComponentLookup.TimeUntilChangeIntoZombie = 60 * 1000 * 60;		// 1 hour
			entityGuardInfected.Description = "GUARD";
			
			entityDoorHospital = GameBase.ptr.EntityManagerContainer.FromKey ("DoorHospital");
			// Key use on the hospital door stays off until the zombie's key is taken in
			// OnInteract.
			entityDoorHospital.Flags.Set (EntityFlag.InteractsWithKeys, false);
			entityDoorHospital.Description = "HOSPITAL";
			
			entityDoorGuardArea = GameBase.ptr.EntityManagerContainer.FromKey ("DoorGuardArea");
			// Keys are never enabled on this door. Instead OnOpenDoorGuardArea opens it directly,
			// with the doctor as the opener.
			entityDoorGuardArea.Flags.Set (EntityFlag.InteractsWithKeys, false);
			entityDoorGuardArea.Description = "STAFF OFFICES";
			
			entityDoorUnlockedByC4 = GameBase.ptr.EntityManagerContainer.FromKey ("unlockedByC4");
			entityDoorUnlockedByC4.Description = "EXIT";
			
			entityDoorFalseExit = GameBase.ptr.EntityManagerContainer.FromKey ("FalseExit");
			// Nothing in this class turns key interaction back on for this door.
			entityDoorFalseExit.Flags.Set (EntityFlag.InteractsWithKeys, false);
			
			entityDoorInfectedGuard = GameBase.ptr.EntityManagerContainer.FromKey ("DoorInfectedGuard");
			// This door is opened by OnReceiveVaccineFromDoctor once the doctor has handed over
			// the vaccine.
			entityDoorInfectedGuard.Flags.Set (EntityFlag.InteractsWithKeys, false);
			
			entityDoorArmoury = GameBase.ptr.EntityManagerContainer.FromKey ("entityDoorArmoury");
			// Key use on the armory door is enabled in OnGuardFinishConversationFirstMeeting, when
			// the armory key is given.
			entityDoorArmoury.Flags.Set (EntityFlag.InteractsWithKeys, false);
			entityDoorArmoury.Description = "ARMORY";
			
			// Mission title and inventory text are always set together throughout this class.
			missionTextTitle = "Find a doctor";
			missionTextInventory = missionTextTitle;
		}
		
		
		
		/// <summary>
		/// Runs the base handler first, and if it reports the move as handled this method does
		/// nothing more. Otherwise it only reacts to the living doctor stepping onto a stage target
		/// tile, and it returns false in every path that reaches the end.
		/// </summary>
		public override bool OnChangeTile (Entity entity)
		{
			if (base.OnChangeTile (entity))
			{
				return true;
			}
			
			if (!entity.IsPlayer ())
			{
				if (entityDoctor == entity && entityDoctor.IsAlive ())
				{
					// Example: the stage is FirstGuardOfficeDoor and the moving doctor enters
					// (19,10), so he halts there. IsMoving is part of the test so the same arrival
					// is not handled twice once he has stopped.
					if (entityDoctor.PositionTile == unlockDoorGuardAreaTile && conversationDoctor == conversationDoctorStages.FirstGuardOfficeDoor && entityDoctor.IsMoving ())
					{
						entityDoctor.StopMoving ();
						entityDoctor.Flags.Set (EntityFlag.DisableConversation, true);
						entityDoctor.Flags.Set (EntityFlag.InvinceableUntilQuestGiven, true);
					}
					else
					{
						// In the VaccineConversation stage, reaching (11,2) stops him and changes
						// the mission to talking to him.
						if (entityDoctor.PositionTile == vaccineTile && conversationDoctor == conversationDoctorStages.VaccineConversation && entityDoctor.IsMoving ())
						{
							entityDoctor.StopMoving ();
							entityDoctor.Flags.Set (EntityFlag.DisableConversation, true);
							entityDoctor.Flags.Set (EntityFlag.InvinceableUntilQuestGiven, true);
							
							missionTextTitle = "Talk to the doctor";
							missionTextInventory = missionTextTitle;
						}
					}
				}
			}
			
			return false;
		}
		

		public override void OnInteract (Entity entity)
		{
			// Dispatches on entity identity. Because each branch nulls its field, a second
			// interaction with the same entity falls through to base.OnInteract.
			if (entity == entityZombieWithKeyToHospital)
			{
				string itemDescription = "Key to medical wing";
				
				player.ItemCarrierComponentLookup.Add (itemNameKeyHospital, "Key", itemDescription, "ui_icon_key");
				entityZombieWithKeyToHospital = null;
				
				// Picking up the hospital key is what enables key use on the hospital door.
				entityDoorHospital.Flags.Set (EntityFlag.InteractsWithKeys, true);
				
				mapManager.OnPlayerReceivedKey (itemDescription);
				RemoveEntityFromInteractionManager (entity);
			}
			else if (entity == entityCorpseWithShotgun1 || entity == entityCorpseWithShotgun2)
			{
				string name = "weapon_shotgun";
				mapManager.OnPlayerReceivedWeapon (name);
				// Both shotgun corpses are cleared, so only the first one searched gives the
				// shotgun. The other then goes to the base handler.
				entityCorpseWithShotgun1 = null;
				entityCorpseWithShotgun2 = null;
				RemoveEntityFromInteractionManager (entity);
			}
			else if (entity == entityCorpseWithC4Explosive)
			{
				missionTextTitle = "Escape the prison";
				missionTextInventory = missionTextTitle;
				
				// Gives three C4 charges. They are the item the help panel below points to for
				// blowing open locked doors.
				player.ItemCarrierComponentLookup.Add ("item_explosive_c4", 3);
				mapManager.OnPlayerReceivedItem ("ui_icon_c4", "C4 Explosive");
				
				GameBase.ptr.AudioManager.PlayVoice ("vo_player_Dw1_found_item_explosives");
				
				entityCorpseWithC4Explosive = null;
				RemoveEntityFromInteractionManager (entity);
				
				mapManager.AddHelpPanel ("textures/panels/ui_blank_panel_large", string.Empty, "Some locked doors may be blown open using\nC4 explosive.");
			}
			else if (entity == entityCorpseWithMP5)
			{
				string name = "weapon_mp5";
				// The weapon is announced only if the player lacks it, but the 500 ammo is added
				// in both cases.
				if (!player.WeaponsComponentLookup.HasWeapon (name))
				{
					mapManager.OnPlayerReceivedWeapon (name);
				}
				
				player.WeaponsComponentLookup.AddAmmo (500);
				entityCorpseWithMP5 = null;
				RemoveEntityFromInteractionManager (entity);
			}
			else
			{
				base.OnInteract (entity);
			}
		}
		

		
		/// <summary>
		/// Only the infected guard is handled here. His conversation is disabled and the mission
		/// switches to questioning him, and every other entity goes to the base handler.
		/// </summary>
		public override void OnVaccinated (Entity entity)
		{
			if (entity == entityGuardInfected)
			{
				entityGuardInfected.Flags.Set (EntityFlag.DisableConversation, true);
				missionTextTitle = "Get information from the guard";
				missionTextInventory = missionTextTitle;
			}
			else
			{
				base.OnVaccinated (entity);
			}
		}
		
		
		

		/// <summary>
		/// Returns without calling the base, so keypads have no effect on this map.
		/// </summary>
		public override void OnOpenKeyPad (Entity entity)
		{
			return;
		}
		

		
		/// <summary>
		/// Opening a key door uses up its key item, and nulling the field stops a later opening
		/// from trying to remove the key again. Other doors get no handling here.
		/// </summary>
		public override void OnOpenDoor (Entity entity)
		{
			if (entityDoorHospital == entity)
			{
				player.ItemCarrierComponentLookup.Remove (itemNameKeyHospital);
				entityDoorHospital = null;
			}
			else if (entityDoorArmoury == entity)
			{
				player.ItemCarrierComponentLookup.Remove (itemNameKeyArmoury);
				entityDoorArmoury = null;
			}
		}
		

		
		/// <summary>
		/// A single line with no finish callback. This dialogue repeats for as long as the guard is
		/// infected.
		/// </summary>
		private void StartConversationInfectedGuard ()
		{
			conversation.Clear ();
			conversation.Add (entityGuardInfected, "Help me... I think I'm changing...");
			conversation.Start (entityGuardInfected, null);
			
			entityGuardInfected.Flags.Set (EntityFlag.DisableConversation, false);
		}
		

		
		private void StartConversationVaccinatedGuard ()
		{
			conversation.Clear ();
			conversation.Add (entityGuardInfected, "You have to listen! I've been listening to the comms, they've called in an airstrike on the prison.");
			conversation.Add (entityGuardInfected, "Don't use the main entrance as it's already overrun by those things.");
			conversation.Add (entityGuardInfected, "We can use this door behind me, but it's locked. Only explosives can open it.");
			conversation.Add (entityGuardInfected, "Take this key, you might be able to find something useful in the armory.");
			// The same handler fills both callback slots, as in the doctor's dialogues, so the
			// armory key is granted whichever way Start reports the end.
			conversation.Start (entityGuardInfected, OnGuardFinishConversationFirstMeeting, OnGuardFinishConversationFirstMeeting);
			
			entityGuardInfected.Flags.Set (EntityFlag.DisableConversation, false);
		}
		

		
		private void StartConversationDoctor ()
		{
			// Picks the dialogue from the stage. The transitions happen in the callbacks passed to
			// conversation.Start, not in this switch, except for VaccineConversation.
			switch (conversationDoctor)
			{
			case conversationDoctorStages.FirstMeeting:
				portraitManager.Add (entityDoctor);
				conversation.Clear ();
				conversation.Add (entityDoctor, "Thank god, I thought everyone else was dead.");
				conversation.Add (player, "There are a few of us left. I need to get out of this prison, can you help me?");
				// The NEXT choice runs TurnOutTheLights, so the light mask turns on in the middle
				// of the dialogue, before the line about the lights going out.
				conversation.Add (entityDoctor, "You've already been infected. Unless you use the vaccine you'll turn into one of them.", "NEXT", new EventHandler (TurnOutTheLights));
				conversation.Add (entityDoctor, "Looks like the lights have gone out! the generator must have died.");
				conversation.Add (player, "That's all we need. Listen, where can I get hold of the vaccine?");
				conversation.Add (entityDoctor, "There's a sample in the patient's room. Follow me and I'll let you in");
				conversation.Add (entityDoctor, "But make sure you keep those things away from me!");
				conversation.Add (player, "Lead the way.");
				conversation.Start (entityDoctor, OnSpokenToDoctorFirstMeeting, OnSpokenToDoctorFirstMeeting);
				break;
				
			case conversationDoctorStages.FirstGuardOfficeDoor:
				conversation.Clear ();
				conversation.Add (entityDoctor, "You'll need to clear these rooms of zombies before we can continue.");
				conversation.Add (player, "How can I kill them when I can't even see them in the dark?");
				conversation.Add (entityDoctor, "You can take my flashlight if you agree to go through this door and kill all the zombies.");
				// Yes goes to OnAcceptDoorGuardArea. No only advances the text and leaves the
				// stage unchanged, so the next talk repeats this offer.
				conversation.Add (entityDoctor, "Do you want me to open this door now? ", "Yes", new EventHandler (OnAcceptDoorGuardArea), "No", new EventHandler (OnDeclineDoorGuardArea));
				conversation.Start (entityDoctor, null);
				break;
				
			case conversationDoctorStages.WaitingAtGuardOfficeDoor:
				// The doctor moves on only when the enemy manager is empty. With even one zombie
				// left, he gives the reminder line, and OnDoctorWaiting disables conversation
				// again.
				if (GameBase.ptr.EntityManagerContainer[EntityManagerContainer.EntityManagerType.Enemy].Count == 0)
				{
					conversation.Clear ();
					conversation.Add (player, "It's safe now.");
					conversation.Add (entityDoctor, "Thanks, I'll get the vaccine.");
					conversation.Start (entityDoctor, OnGoToVaccine, OnGoToVaccine);
				}
				else
				{
					conversation.Clear ();
					conversation.Add (entityDoctor, "Once you've killed all the zombies, I'll get the vaccine.");
					conversation.Start (entityDoctor, OnDoctorWaiting, OnDoctorWaiting);
				}
				break;
				
			case conversationDoctorStages.VaccineConversation:
				conversation.Clear ();
				conversation.Add (entityDoctor, "Here, this will stop the change...");
				conversation.Add (player, "Thank you");
				conversation.Add (entityDoctor, "You're now immune and can't be infected again.");
				conversation.Add (player, "How did the infections start? What caused all this?");
				conversation.Add (entityDoctor, "It's better you don't know! We need to get out of here, I can explain later.");
				conversation.Add (entityDoctor, "If you find anyone else that's infected, you can give them the vaccine as well to save them.");
				conversation.Start (entityDoctor, OnReceiveVaccineFromDoctor, OnReceiveVaccineFromDoctor);
				// The stage advances here as soon as the dialogue starts, so talking again reaches
				// the final stage even before OnReceiveVaccineFromDoctor runs.
				entityDoctor.Flags.Set (EntityFlag.InvinceableUntilQuestGiven, false);
				conversationDoctor = conversationDoctorStages.AfterVaccineConversation;
				break;
				
			case conversationDoctorStages.AfterVaccineConversation:
				// The doctor's portrait, added at the first meeting, is removed in this final
				// dialogue.
				portraitManager.Remove (entityDoctor);
				conversation.Clear ();
				conversation.Add (entityDoctor, "I'm staying here until you can find a safe way out of the prison.");
				conversation.Add (player, "ok");
				conversation.Start (entityDoctor, OnDoctorStayingPut, OnDoctorStayingPut);
				break;
			}
		}
		
		

		
		private void TurnOutTheLights (object sender, EventArgs e)
		{
			// The button handler calls NextText itself so the dialogue continues past the line
			// that carried the button.
			map.ActivateLightMask ();
			conversation.NextText ();
		}
		
		

		/// <summary>
		/// Routes the doctor and the guard to their own dialogues. base.OnStartConversation runs
		/// afterwards for every entity, including these two.
		/// </summary>
		public override void OnStartConversation (Entity entity)
		{
			if (entity == entityDoctor)
			{
				StartConversationDoctor ();
			}
			else if (entity == entityGuardInfected)
			{
				// IsInfected picks the guard's dialogue, so the vaccine changes what he says.
				if (entityGuardInfected.AwarenessComponentLookup.IsInfected)
				{
					StartConversationInfectedGuard ();
				}
				else
				{
					StartConversationVaccinatedGuard ();
				}
			}
			
			base.OnStartConversation (entity);
		}
		
		

		public override void OnKilledEntity (Entity entity)
		{
			if (entityDoctor == entity)
			{
				// The doctor's death fails the objective at his position. The base handler still
				// runs for him and for every other entity.
				GameBase.ptr.MapManager.OnFailedObjective ("Doctor has died!", entityDoctor.Position);
			}

			base.OnKilledEntity (entity);
		}

		
		public override string MusicName ()
		{
			return "ArtistOne_Conversation";
		}
		
		
		
		public override void Update (GameTime gameTime)
		{
			base.Update (gameTime);
		}
		
		
		
		private void OnSpokenToDoctorFirstMeeting (object sender, EventArgs e)
		{
			// Turns the light mask on again, which covers the case where the first meeting ended
			// without going through the NEXT handler.
			map.ActivateLightMask ();
			entityDoctor.Flags.Set (EntityFlag.DisableConversation, false);
			entityDoctor.Flags.Set (EntityFlag.InvinceableUntilQuestGiven, false);
			
			conversationDoctor = conversationDoctorStages.FirstGuardOfficeDoor;
			// The doctor is sent to the guard office door. OnChangeTile stops him there because
			// the stage has just been set to match.
			entityDoctor.PositionToMoveTo = map.MapToWorld (unlockDoorGuardAreaTile);
			
			missionTextTitle = "Protect the doctor";
			missionTextInventory = missionTextTitle;
			
			GameBase.ptr.AudioManager.PlayVoice ("vo_player_Dw1_its_so_dark");
		}
		
		
		
		private void OnAcceptDoorGuardArea (object sender, EventArgs e)
		{
			// Accepting hands over the flashlight and moves the route-blocker clearing flag from
			// the doctor to the player.
			OnReceivedFlashlight ();			
			
			entityDoctor.Flags.Set (EntityFlag.ClearRouteBlockers, false);
			player.Flags.Set (EntityFlag.ClearRouteBlockers, true);
			
			conversation.Clear ();
			conversation.Add (entityDoctor, "Ok, come and fetch me when these rooms are clear!");
			// The door opens only when this short line finishes, through OnOpenDoorGuardArea.
			conversation.Start (entityDoctor, OnOpenDoorGuardArea);
			
			missionTextTitle = "Kill all the zombies";
			missionTextInventory = missionTextTitle;
		}
		
		
		
		private void OnDeclineDoorGuardArea (object sender, EventArgs e)
		{
			entityDoctor.Flags.Set (EntityFlag.InvinceableUntilQuestGiven, true);
			
			conversation.NextText ();
		}
		
		
		
		private void OnOpenDoorGuardArea (object sender, EventArgs e)
		{
			// The door is opened directly with the doctor as opener, since key interaction on it
			// was disabled in the constructor.
			map.OpenDoor (entityDoorGuardArea, entityDoctor);
			entityDoorGuardArea = null;
			
			entityDoctor.Flags.Set (EntityFlag.DisableConversation, true);
			conversationDoctor = conversationDoctorStages.WaitingAtGuardOfficeDoor;
		}
		
		

		private void OnDoctorWaiting (object sender, EventArgs e)
		{
			entityDoctor.Flags.Set (EntityFlag.DisableConversation, true);
		}
		

		
		private void OnGoToVaccine (object sender, EventArgs e)
		{
			// The stage is set before the doctor arrives so that OnChangeTile recognizes his
			// arrival at the vaccine tile.
			entityDoctor.Flags.Set (EntityFlag.InvinceableUntilQuestGiven, false);
			entityDoctor.Flags.Set (EntityFlag.DisableConversation, false);
			
			entityDoctor.PositionToMoveTo = map.MapToWorld (vaccineTile);
			conversationDoctor = conversationDoctorStages.VaccineConversation;
			
			missionTextTitle = "Follow the doctor";
			missionTextInventory = missionTextTitle;
		}
		

		
		private void OnReceiveVaccineFromDoctor (object sender, EventArgs e)
		{
			conversationDoctor = conversationDoctorStages.AfterVaccineConversation;
			entityDoctor.Flags.Set (EntityFlag.DisableConversation, true);
			
			mapManager.OnPlayerFoundVaccine ();
			
			// The null check, together with nulling the field, opens the guard's door once at
			// most. Key interaction is switched on just before the open call.
			if (entityDoorInfectedGuard != null)
			{
				entityDoorInfectedGuard.Flags.Set (EntityFlag.InteractsWithKeys, true);
				map.OpenDoor (entityDoorInfectedGuard);
				entityDoorInfectedGuard = null;
			}
		}
		
		
		
		private void OnDoctorStayingPut (object sender, EventArgs args)
		{
			// The doctor's final state is invincible and not talkable.
			entityDoctor.Flags.Set (EntityFlag.InvinceableUntilQuestGiven, true);
			entityDoctor.Flags.Set (EntityFlag.DisableConversation, true);
		}
		

		public void OnWatchTv (object sender, EventArgs args)
		{
			mapManager.AddTvPanel ("textures/panels/tv_news_3", "Latest news on the riot at the state prison. Eyewitnesses report that military strike aircraft have been seen refueling in readiness for a bombing mission as the national guard are called in to assist.");
		}
		

		
		public void OnUseComputer (object sender, EventArgs args)
		{
			// The texts list holds the computer's pages, in display order.
			List<string> texts = new List<string> ();
			
			texts.Add ("ABOVE TOP SECRET\n\nTest subjects have been shown to develop aggressive traits quickly following infection. They appear to have reverted to an animalistic nature, losing high level intelligence and speech. They have no sense of self preservation and their only motivation appears to be to attack living humans. They are essentially \"dead\" and there is no known way to revert their state.");
			
			texts.Add ("They have limited awareness and motor skills. Slowly moving to attack nearest target, ignoring other infected subjects. This is the most common manifestation of the infection, although other traits have been known to develop over time.");
			
			texts.Add ("More developed strains of the infection allow the subject to turn green and vomit toxic substances. They are therefore able to cause damage at longer distances, without having to be close to their target.");
			
			texts.Add ("If the toxic substances build up within the subject they appear a reddish color and can become explosive. When the subject explodes all persons within range of the subject will be damaged.");
			
			texts.Add ("It has been observed that subjects with most developed strains of the infection are able exhibit more advanced intelligence. They are able to open doors, climb ladders and hunt together in co-ordinated groups.\n\nWith no sense of self-preservation and a single motivation; to kill their enemies; their potential military use is obvious.");
			
			
			// Picture paths go to AddComputerPanel as a separate list alongside the page texts.
			List<string> textures = new List<string> ();
			textures.Add (string.Empty);
			textures.Add ("textures/panels/zombie");
			textures.Add ("textures/panels/zombie_green");
			textures.Add ("textures/panels/zombie_red");
			textures.Add (string.Empty);
			textures.Add (string.Empty);
			
			mapManager.AddComputerPanel (textures, texts);
		}
		
		
		
		public void OnUseComputer2 (object sender, EventArgs args)
		{
			List<string> texts = new List<string> ();
			
			texts.Add ("Psychiatrist case notes\n\nName : Kristina Denton\nDescription : Caucasian female, aged 28 years.\nJoint American/Ukrainian citizenship.\nCrime : homicide\nTrial verdict : death penalty by lethal injection");
			
			texts.Add ("Summary\n\nMs Denton is a complex personality with borderline sociopathic tendencies and anger-management issues. With ongoing treatment for alcohol and gambling addiction, Ms Denton murdered her partner as she claimed he was assaulting her son (although this was not proven in court). Her son has since been placed in the custody of his biological father.");
			
			texts.Add ("Her son has recently been admitted to the local state hospital with unknown injuries.\n\nDespite making repeated requests for visitation to see him this has been denied to Ms Denton for safety reasons.");
			
			// This overload takes the texts only, with no pictures.
			mapManager.AddComputerPanel (texts);
		}
		
		
		
		public void OnGuardFinishConversationFirstMeeting (object sender, EventArgs args)
		{
			string itemDescription = "Key to armory";
			// The guard's key uses itemNameKeyArmoury so that opening the armory door in
			// OnOpenDoor removes it.
			player.ItemCarrierComponentLookup.Add (itemNameKeyArmoury, "Key", itemDescription, "ui_icon_key");
			mapManager.OnPlayerReceivedKey (itemDescription);
			
			entityDoorArmoury.Flags.Set (EntityFlag.InteractsWithKeys, true);
			
			// The guard is sent to (7,3) and the doctor to (7,1), and both are made invincible.
			entityGuardInfected.PositionToMoveTo = map.MapToWorld (Temp.Point (7, 3));
			entityGuardInfected.Flags.Set (EntityFlag.InvinceableUntilQuestGiven, true);
			
			entityDoctor.PositionToMoveTo = map.MapToWorld (Temp.Point (7, 1));
			entityDoctor.Flags.Set (EntityFlag.InvinceableUntilQuestGiven, true);
			missionTextTitle = "Find some explosives";
			missionTextInventory = missionTextTitle;
		}
		
		
		
		public override void OnExitMapTiles (object sender, EventArgs args)
		{
			// Reaching any exit tile only sets the map to load, through OnExitMap.
			OnExitMap ();
		}
		
		
		public override void OnExitMap ()
		{
			// Sets the name of the map that will be loaded next.
			Map.mapToLoad = "Ch1Map4";
		}
	}
}
