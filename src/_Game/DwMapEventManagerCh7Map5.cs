/*
 * Runs a timed rescue: a countdown starts with the map, and the player must get the north wing key
 * from the husband, find the son, and open the exit door before time runs out. The husband's
 * conversation hands over the key and infects him on a timer. Vaccinating him sends him walking to
 * the player start tile, where OnChangeTile removes him, and savedHusband changes what is said
 * later. The son's conversation sets foundSon, which switches the music, sets Ignored on the exit
 * door and spawns a last group of zombies. Opening the exit door closes the countdown and names
 * the next map, while a countdown that finishes first fails the objective.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using _Core;

namespace _Game
{
	public class DwMapEventManagerCh7Map5 : MapEventManager
	{
		/// <summary>
		/// Passed to the UICountdown built in the constructor.
		/// </summary>
		const int countdownTime = 360000; // 360 seconds = 6 minutes
		/// <summary>
		/// Item key used when the husband hands the key over and again when the north wing door
		/// removes it.
		/// </summary>
		const string KeyToNorthWing = "KeyToNorthWing";

		Entity entitySon;
		Entity entityHusband;
		Entity entityDoorExit;
		Entity entityDoorNorthWing;
		/// <summary>
		/// foundSon picks the music track; savedHusband picks the son's dialogue line and the
		/// closing text.
		/// </summary>
		bool foundSon;
		bool savedHusband;
		/// <summary>
		/// Set to null once closed, which stops Update from ticking it.
		/// </summary>
		UICountdown countdownPanel;

		/// <summary>
		/// Initializes a new instance of the <see cref="MapEventManager"/> class.
		/// </summary>
		/// <param name="_map">Map.</param>
		/// <param name="_chapter">Chapter.</param>
		public DwMapEventManagerCh7Map5(Map _map, Chapter _chapter)
		:base(_map, _chapter)
		{
			missionTextTitle = "Find your son";
			missionTextInventory = missionTextTitle;

			// One list is cleared and refilled before each registration, so each of the eight
			// events is given a single tile.
			List<Point> points = new List<Point>();
			points.Clear();
			points.Add(Temp.Point(19, 5));
			base.AddEventOnEnteredTile("computer1", "USE COMPUTER", new EventHandler(OnUseComputer1), points);
			points.Clear();
			points.Add(Temp.Point(53, 6));
			base.AddEventOnEnteredTile("computer2", "USE COMPUTER", new EventHandler(OnUseComputer2), points);
			points.Clear();
			points.Add(Temp.Point(50, 35));
			base.AddEventOnEnteredTile("computer3", "USE COMPUTER", new EventHandler(OnUseComputer3), points);
			points.Clear();
			points.Add(Temp.Point(26, 16));
			base.AddEventOnEnteredTile("computer4", "USE COMPUTER", new EventHandler(OnUseComputer4), points);
			points.Clear();
			points.Add(Temp.Point(22, 16));
			base.AddEventOnEnteredTile("computer5", "USE COMPUTER", new EventHandler(OnUseComputer5), points);
			points.Clear();
			points.Add(Temp.Point(18, 16));
			base.AddEventOnEnteredTile("computer6", "USE COMPUTER", new EventHandler(OnUseComputer6), points);
			points.Clear();
			points.Add(Temp.Point(20, 22));
			base.AddEventOnEnteredTile("computer7", "USE COMPUTER", new EventHandler(OnUseComputer7), points);
			points.Clear();
			points.Add(Temp.Point(44, 34));
			base.AddEventOnEnteredTile("tv", "WATCH TV", new EventHandler(OnWatchTV), points);

			// The countdown panel is created at once, placed at the safe-area offset and 90 lower.
			countdownPanel = new UICountdown("ui_panel_countdown", new Vector2(Resolution.SafeAreaXOffset, Resolution.SafeAreaYOffset + 90), countdownTime); 

			entityDoorExit = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorExit");
			// Both doors start with Ignored cleared. The north wing door has it set when the key
			// is handed over, and the exit door when the son is found.
			entityDoorExit.Flags.Set(EntityFlag.Ignored, false);
			entityDoorExit.Description = "EXIT";
			entityDoorNorthWing = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorNorthWing");
			entityDoorNorthWing.Flags.Set(EntityFlag.Ignored, false);
			entityDoorNorthWing.Description = "NORTH WING";

			entitySon = base.InitSon();
			// Son and husband both start with the ExitMapTiles AI order and can be talked to.
			entitySon.AIOrder = AIOrder.ExitMapTiles;
			entitySon.Flags.Set(EntityFlag.Visible, true);
			entitySon.Flags.Set(EntityFlag.Input, true);

			entityHusband = GameBase.ptr.EntityManagerContainer.FromKey("entityHusband");
			entityHusband.AIOrder = AIOrder.ExitMapTiles;
			entityHusband.Flags.Set(EntityFlag.Visible, true);
			entityHusband.Flags.Set(EntityFlag.Input, true);
			entityHusband.Flags.Set(EntityFlag.Awareness, true);
			entityHusband.Description = "STEVE DENTON";
			entityHusband.AwarenessComponentLookup.PortraitTextureName = "hud_portrait_husband";

			GameBase.ptr.AudioManager.PlayVoice("vo_player_Dw1_where_is_everyone");
		}


		/// <summary>
		/// Called when a door has been opened.
		/// </summary>
		/// <param name="_entity">_entity.</param>
		public override void OnOpenDoor(Entity _entity)
		{
			if (entityDoorNorthWing == _entity) {
				// Opening the north wing door uses up the key, and the field is cleared so later
				// door events skip this branch.
				player.ItemCarrierComponentLookup.Remove(KeyToNorthWing);
				entityDoorNorthWing = null;
			} else if (entityDoorExit == _entity) {
				// Closes the countdown with no fade before leaving, so it can no longer fail the
				// objective.
				CloseCountdownPanel(0);
				OnExitMap();
			}

			base.OnOpenDoor(_entity);
		}


		/// <summary>
		/// Called when changed tile.
		/// </summary>
		/// <param name="_entity">_entity.</param>
		public override bool OnChangeTile(Entity _entity)
		{
			// A husband who reaches the player start tile, where OnVaccinated sends him, fades
			// out. Returning true skips the base handling for that move.
			if(entityHusband == _entity && map.playerStartTile == _entity.PositionTile) {
				_entity.FadeAndDie();
				entityHusband = null;
				return true;
			}

			return base.OnChangeTile(_entity);
		}


		/// <summary>
		/// Open the door that has been frobbed...
		/// </summary>
		/// <param name="_entity">_entity.</param>
		public override void OnInteract(Entity _entity)
		{
			base.OnInteract(_entity);
		}


		public override void OnStartConversation(Entity _entity)
		{			
			if (entitySon == _entity) {
				conversation.Clear();
				conversation.Add(_entity, "Mom... Mom is that you? Where's dad?");
                // The reply depends on whether the husband was vaccinated before this
                // conversation.
                if(savedHusband) {
					conversation.Add(player, "Yes sweetheart, it's me. Your dad has escaped, now we need to go too");
				} else {
					conversation.Add(player, "Yes sweetheart, it's me. I'm sorry but your dad didn't make it. We need to go.");
				}
				conversation.Start(_entity, OnFinishedConversationSon, OnFinishedConversationSon);

				GameBase.ptr.AudioManager.PlayVoice("vo_player_Dw1_thank_god_i_found_you");

			} else if (entityHusband == _entity) {
				conversation.Clear();
				conversation.Add(_entity, "Kristina... Well, this is a surprise. I never thought I'd see you again.");
				conversation.Add(player, "I'm not surprised. I should be dead now... thanks to you.");
				conversation.Add(_entity, "You have to help me. I got bitten by one of those things and now I think I'm changing...");
				conversation.Add(player, "I have the vaccine with me. But first, is Joseph still alive?");
				conversation.Add(_entity, "I don't know. We got separated when the dead overwhelmed us. I think he's in the north wing.");
				conversation.Add(player, "Then I need to get over there now. There are more zombies coming. A lot more.");
				conversation.Add(_entity, "Look, forget Joseph. You'll need this key to open the door but it's too dangerous. We should go.");
				conversation.Add(player, "You're worse than the zombies. I can cure you right now... question is, do you deserve to live?");
				// Ending this conversation hands over the key and starts his infection.
				conversation.Start(_entity, OnFinishedConversationHusband, OnFinishedConversationHusband);
			}
			base.OnStartConversation(_entity);
		}

		public void OnFinishedConversationHusband(object sender, EventArgs args)
		{
			string text = "Key to north wing";
			player.ItemCarrierComponentLookup.Add(KeyToNorthWing, "Key", text, "ui_icon_key");
			// Sets Ignored on the north wing door now that the player carries its key.
			entityDoorNorthWing.Flags.Set(EntityFlag.Ignored, true);
			mapManager.OnPlayerReceivedKey(text);
			entityHusband.Flags.Set(EntityFlag.Visible, false);
			entityHusband.AwarenessComponentLookup.IsInfected = true;
			// The husband is hidden and infected, with 7000 on his change timer. Vaccinating him
			// before it runs out is handled in OnVaccinated.
			entityHusband.AwarenessComponentLookup.TimeUntilChangeIntoZombie = 7000;
		}

		public override void OnVaccinated(Entity _entity)
		{
			// Vaccinating the husband marks him saved, makes him untalkable and sends him to the
			// player start tile. The early return skips base handling for him only; other entities
			// still get it.
			if (_entity == entityHusband) {
				savedHusband = true;
				_entity.Flags.Set(EntityFlag.Input, false);
				_entity.PositionToMoveTo = map.MapToWorld(map.playerStartTile);
				GameBase.ptr.AudioManager.PlayVoice("vo_player_Dw1_saved_husband");
				return;
			} 

			base.OnVaccinated(_entity);
		}

		public void OnFinishedConversationSon(object sender, EventArgs args)
		{
			// foundSon switches MusicName to its second track.
			foundSon = true;
			// Sets Ignored on the exit door at the point where the mission turns to leaving.
			entityDoorExit.Flags.Set(EntityFlag.Ignored, true);
			portraitManager.Add(entitySon);
			// The son is hidden, given no AI order, and added to the portrait manager.
			entitySon.Flags.Set(EntityFlag.Visible, false);
			entitySon.AIOrder = AIOrder.None;
			portraitManager.Add(entitySon);

			missionTextTitle = "Exit the building";
			missionTextInventory = missionTextTitle;
			List<string> textLines = new List<string>();
			// The closing text depends on savedHusband.
			if(savedHusband) {
				textLines.Add("I'd saved Joseph's father, but really I didn't want to ever see him again. " +
				              "All that mattered now was rescuing my son. I had to get us both to the helicopter in time to escape.");
			} else {
				textLines.Add("I would never tell Joseph what happened to his father, he was better off without him.\n\n" +
				              "All that mattered now was rescuing my son. I had to get us both to the helicopter in time to escape.");

			}
			List<string> textures = new List<string>();
			textures.Add("textures/panels/ui_panel_son");
			mapManager.AddInformationPanel(textures, textLines);

			// Five zombies spawn with 3 as the second argument; the first two are aimed at the
			// player and the other three get no target.
			EntityFactory.CreateZombie(Temp.Point(20, 10), 3).Target = player;
			EntityFactory.CreateZombie(Temp.Point(19, 11), 3).Target = player;
			EntityFactory.CreateZombie(Temp.Point(32, 33), 3);
			EntityFactory.CreateZombie(Temp.Point(33, 34), 3);
			EntityFactory.CreateZombie(Temp.Point(35, 32), 3);
		}


		/// <summary>
		/// Called when killed an entity.
		/// </summary>
		/// <param name="_entity">_entity.</param>
		public override void OnKilledEntity(Entity _entity)
		{
			base.OnKilledEntity(_entity);

			// The base handler runs first, then losing the son fails the objective.
			if (entitySon == _entity) {
				GameBase.ptr.MapManager.OnFailedObjective("Your son has died!");
			}
			// Matches only while the field still refers to the husband; once he escapes it is
			// null, so this branch is skipped.
			if (entityHusband == _entity) {
				GameBase.ptr.AudioManager.PlayVoice("vo_player_Dw1_killed_husband");
			}
		}

		/// <summary>
		/// returns a string of the music file to play
		/// </summary>
		public override string MusicName()
		{
			if (!foundSon) {
				return "ZodiacHolloman_Conversation";
			}
			return "ZodiacBA_Conv";
		}


		/// <summary>
		/// Update the specified gameTime.
		/// </summary>
		/// <param name="gameTime">Game time.</param>
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			// The countdown is advanced every frame while the panel is open.
			if (countdownPanel != null) {
				countdownPanel.Update(gameTime);
				// When time runs out, the objective fails, an airstrike sound plays and the panel
				// fades over 250. CloseCountdownPanel sets the field to null, so this cannot fire
				// a second time.
				if (countdownPanel.Finished()) {
					GameBase.ptr.MapManager.OnFailedObjective("Helicopter has gone", Vector2.Zero);
					GameBase.ptr.AudioManager.PlaySound("airstrike");
					CloseCountdownPanel(250);
				}
			}
		}

		/// <summary>
		/// The null check lets both the exit door and the timeout call this; the field is cleared
		/// after Close.
		/// </summary>
		void CloseCountdownPanel(int fadeTime)
		{
			if (countdownPanel != null) {
				countdownPanel.Close(fadeTime);
				countdownPanel = null;
			}
		}


		/// <summary>
		/// On showing the Computer...
		/// </summary>
		public void OnUseComputer1(object sender, EventArgs args)
		{
			// This e-mail and computer 2's pass two text arguments; the other e-mails pass one.
			mapManager.AddEmailPanel("To : Mrs Jean Chesterton\n" +
				"From : Stacy Chesterton\n" +
				"\n" +
				"Hi Mom,\n" +
				"\n" +
				"I'm going to make this quick. You may have seen it on the news but there's some kind of sickness spreading through the city. " +
				"The cops have told us to stay put but I can't stay here any longer, I'm too scared.",
				"I'm going to take the car and try to make it up to see you and Dad as soon as I can.\n" +
				"\n" +
				"Stacy xxx\n" +
				"\n" +
				"ps. Have you heard from Dad yet? I hear he was stuck at the hospital...");
		}

		/// <summary>
		/// On showing the Computer...
		/// </summary>
		public void OnUseComputer2(object sender, EventArgs args)
		{
			mapManager.AddEmailPanel("To : Daniel Cleaver\n" +
			         				 "From : Janine Keller\n" +
			         				 "\n" +
			         				 "Hi Dan,\n" +
			         				 "\n" +
			         				 "My room-mate has been acting really weird this morning. She keeps on saying that she's dizzy and can't seem to concentrate on anything for more than a minute. " +
			         				 "She also seems to be coming down with the flu.",
			                         "I don't want to catch it so can I stay over at your place tonight? We can watch a box-set together and maybe do something else afterwards?\n" +
			                         "\n" +
			                         "Love, J xxx");
		}

		/// <summary>
		/// On showing the Computer...
		/// </summary>
		public void OnUseComputer3(object sender, EventArgs args)
		{
			List<string> panelText = new List<string>();
			panelText.Add("Diary\n" +
			              "\n" +
			              "I hate all the people in this block, they are such jerks. As well as ignoring me most of the time everyone now seems to be " +
			              "stuck in their rooms sneezing all the time, keeping me awake. I don't think I can stand it here much longer. " +
			              "Hold on, there's someone scraping at the door...!?");
			List<string> headers = new List<string>();
			headers.Add(string.Empty);

			// The single empty header goes with the single diary entry.
			mapManager.AddInformationPanel(headers, panelText);
		}

		/// <summary>
		/// On showing the Computer...
		/// </summary>
		public void OnUseComputer4(object sender, EventArgs args)
		{
			mapManager.AddEmailPanel("To : Janine Keller\n" +
			              "From : Daniel Cleaver\n" +
			              "\n" +
			              "Yeah sure you can come round hun. We can order a pizza, watch some resident evil on twitch or something. " +
			              "Laters DC X");
		}

		/// <summary>
		/// On showing the Computer...
		/// </summary>
		public void OnUseComputer5(object sender, EventArgs args)
		{
			mapManager.AddEmailPanel("To : All at faculty\n" +
			              "From : Head of Faculty\n" +
			              "\n" +
			              "Be advised the network may slow down tomorrow evening. There's a new video game out called Density, the students will no doubt all be playing it."); 
		}

		/// <summary>
		/// On showing the Computer...
		/// </summary>
		public void OnUseComputer6(object sender, EventArgs args)
		{
			mapManager.AddEmailPanel("To : Doreen\n" +
			              "From : Mel\n" +
			              "\n" +
			              "Hey mom my boyfriend is still working on his videogame. Will it ever be finished? I am still climbing up the levels on candy crush.");
		}

		/// <summary>
		/// On showing the Computer...
		/// </summary>
		public void OnUseComputer7(object sender, EventArgs args)
		{
			mapManager.AddEmailPanel("To : R.K.\n" + 
			              "From : T.B.S\n" +
			              "\n" +
			              "Hey bro, I haven't forgotten you took the rear light for my bike. Any idea when I will get it back? " +
			              "I enjoyed our talks about aliens back in the day and playing with toy soldiers at my place. " +
			              "How is your mom, is she still sad at being alone? " +
			              "Still think of you sometimes, shame you had to go without saying goodbye...");
		}

		/// <summary>
		/// On showing the TV...
		/// </summary>
		public void OnWatchTV(object sender, EventArgs args)
		{
			List<string> panelText = new List<string>();
			panelText.Add("Wail, for the day of the Lord is near; as destruction from the Almighty it will come!");
			panelText.Add("For then there will be great tribulation, such as has not been from the beginning of the world until now, no, and never will be.");
			panelText.Add("They will make war on the Lamb, and the Lamb will conquer them, for he is Lord of lords and King of kings, and those with him are called and chosen and faithful.");
			panelText.Add("And the great dragon was thrown down, that ancient serpent, who is called the devil and Satan, the deceiver of the whole world, he was thrown down to the earth, and his angels were thrown down with him.");
			panelText.Add("That day is the day of the Lord God of hosts, a day of vengeance, to avenge himself on his foes. The sword shall devour and be sated and drink its fill of their blood.");
			// Five scripture lines are shown over the religious TV texture.
			mapManager.AddTvPanel("textures/panels/tv_religious", panelText); 
		}

		/// <summary>
		/// Called when exiting map.
		/// </summary>
		public override void OnExitMap()
		{
			// Leaving this map loads Ch7Map6.
			Map.mapToLoad = "Ch7Map6";
		}
	}
}
