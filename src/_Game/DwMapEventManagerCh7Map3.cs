/*
 * Scripts a darkened map where the player gathers two keys, opens doors and starts a generator
 * before leaving. The constructor turns on the light mask, hides each door until it is earned,
 * enables the key holders and registers tile triggers for a TV, two computers, two whiteboards and
 * the generator. OnInteract hands out keys and reveals their doors, and OnOpenDoor takes keys back
 * once their doors are used. OnActivateGenerator lifts the darkness and reveals the exit, whose
 * door leads through OnExitMap to the next map.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using _Core;

namespace _Game
{
	public class DwMapEventManagerCh7Map3 : MapEventManager
	{
		/// <summary>
		/// Item keys under which the two keys are stored in the player's
		/// ItemCarrierComponentLookup.
		/// </summary>
		const string keyNameLectureTheatres = "keyNameLectureTheatres";
		const string keyNameGeneratorRoom = "keyNameGeneratorRoom";

		/// <summary>
		/// Door and key-holder fields are set to null once used. The null marks that step as done,
		/// so its branch in OnInteract or OnOpenDoor cannot match again.
		/// </summary>
		Entity entityDoorLectureTheatre1;
		Entity entityDoorLectureTheatre2;
		Entity entityDoorGeneratorRoom;
		Entity entityDoorExit;
		Entity entityVisualIndicator;
		Entity entityWithKeyToLectureTheatres;
		Entity entityWithKeyToGeneratorRoom;

		public DwMapEventManagerCh7Map3(Map _map, Chapter _chapter) : base(_map, _chapter)
		{
			map.ActivateLightMask();

			missionTextTitle = "Activate the generator";
			missionTextInventory = missionTextTitle;

			// FromKey finds entities placed in the map by key name. The doors start invisible and
			// only appear once the player holds the matching key.
			entityDoorLectureTheatre1 = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorLectureTheatre1");
			entityDoorLectureTheatre1.Flags.Set(EntityFlag.Visible, false);
			entityDoorLectureTheatre1.Description = "LECTURE THEATER 1";

			entityDoorLectureTheatre2 = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorLectureTheatre2");
			entityDoorLectureTheatre2.Flags.Set(EntityFlag.Visible, false);
			entityDoorLectureTheatre2.Description = "LECTURE THEATER 2";

			entityDoorGeneratorRoom = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorGeneratorRoom");
			entityDoorGeneratorRoom.Flags.Set(EntityFlag.Visible, false);
			entityDoorGeneratorRoom.Description = "GENERATOR ROOM";

			entityDoorExit = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorExit");
			entityDoorExit.Flags.Set(EntityFlag.Visible, false);
			// The exit door is enabled but stays hidden until OnActivateGenerator makes it
			// visible.
			entityDoorExit.Flags.Set(EntityFlag.Enabled, true);
			entityDoorExit.Description = "EXIT";

			entityWithKeyToLectureTheatres = GameBase.ptr.EntityManagerContainer.FromKey("entityWithKeyToLectureTheatres");
			entityWithKeyToLectureTheatres.Flags.Set(EntityFlag.Enabled, true);

			entityWithKeyToGeneratorRoom = GameBase.ptr.EntityManagerContainer.FromKey("entityWithKeyToGeneratorRoom");
			entityWithKeyToGeneratorRoom.Flags.Set(EntityFlag.Enabled, true);

			// One point list is cleared and refilled for each trigger. Each trigger pairs an id,
			// which RemoveEventOnEnteredTile uses later, with a prompt and the handler for the
			// listed tiles.
			List<Point> tiles = new List<Point>();

			tiles.Clear();
			tiles.Add(Temp.Point(14, 7));
			AddEventOnEnteredTile("tv", "WATCH TV", new EventHandler(OnWatchTv), tiles);

			tiles.Clear();
			tiles.Add(Temp.Point(6, 22));
			AddEventOnEnteredTile("computer1", "USE COMPUTER", new EventHandler(OnUseComputer1), tiles);

			tiles.Clear();
			tiles.Add(Temp.Point(13, 2));
			AddEventOnEnteredTile("computer2", "USE COMPUTER", new EventHandler(OnUseComputer2), tiles);

			tiles.Clear();
			// Each whiteboard trigger covers a one-tile-wide, nine-tile-tall rectangle from row
			// 32, at x 2 and x 39.
			SpatialHelper.RectangleAsPoints(new Rectangle(2, 32, 1, 9), tiles);
			AddEventOnEnteredTile("whiteboard1", "EXAMINE WHITEBOARD", new EventHandler(OnExamineWhiteboard1), tiles);

			tiles.Clear();
			SpatialHelper.RectangleAsPoints(new Rectangle(39, 32, 1, 9), tiles);
			AddEventOnEnteredTile("whiteboard2", "EXAMINE WHITEBOARD", new EventHandler(OnExamineWhiteboard2), tiles);

			tiles.Clear();
			// The generator can be started from any of three stacked tiles; the indicator and the
			// generator sound both use the middle one, (33, 4).
			tiles.Add(Temp.Point(33, 3));
			tiles.Add(Temp.Point(33, 4));
			tiles.Add(Temp.Point(33, 5));
			AddEventOnEnteredTile("generator", "ACTIVATE GENERATOR", new EventHandler(OnActivateGenerator), tiles);

			entityVisualIndicator = EntityFactory.CreateVisualIndicator(map.MapToWorld(Temp.Point(33, 4)));

			GameBase.ptr.AudioManager.PlayVoice("vo_player_Dw1_i_need_to_find_the_generator");
		}

		public override bool OnChangeTile(Entity entity)
		{
			if(base.OnChangeTile(entity))
			{
				return true;
			}

			return false;
		}

		public override void OnInteract(Entity entity)
		{
			// Taking the lecture key reveals both lecture doors at once. The holder is removed
			// from interaction and its field nulled, so the key is given only once.
			if(entityWithKeyToLectureTheatres == entity)
			{
				string description = "Key to lecture theatres";
				player.ItemCarrierComponentLookup.Add(keyNameLectureTheatres, "Key", description, "ui_icon_key");
				entityDoorLectureTheatre1.Flags.Set(EntityFlag.Visible, true);
				entityDoorLectureTheatre2.Flags.Set(EntityFlag.Visible, true);
				mapManager.OnPlayerReceivedKey(description);
				RemoveEntityFromInteractionManager(entity);
				entityWithKeyToLectureTheatres = null;
			}
			else if(entityWithKeyToGeneratorRoom == entity)
			{
				string description = "Key to generator room";
				player.ItemCarrierComponentLookup.Add(keyNameGeneratorRoom, "Key", description, "ui_icon_key");
				entityDoorGeneratorRoom.Flags.Set(EntityFlag.Visible, true);
				mapManager.OnPlayerReceivedKey(description);
				RemoveEntityFromInteractionManager(entity);
				entityWithKeyToGeneratorRoom = null;
			}
			else
			{
				// Any other entity falls through to the base handler.
				base.OnInteract(entity);
			}
		}

		/// <summary>
		/// Keys are taken back as doors open. The generator key is removed at its single door. The
		/// lecture key is kept until both lecture doors are opened or the player leaves by the
		/// exit: opening theatre 1 keeps it, and opening theatre 2 afterwards nulls both fields so
		/// the check below removes it.
		/// </summary>
		public override void OnOpenDoor(Entity entity)
		{
			if(entityDoorGeneratorRoom == entity)
			{
				player.ItemCarrierComponentLookup.Remove(keyNameGeneratorRoom);
				entityDoorGeneratorRoom = null;
			}
			else if(entityDoorExit == entity)
			{
				if(player.ItemCarrierComponentLookup.ContainsKey(keyNameLectureTheatres))
				{
					player.ItemCarrierComponentLookup.Remove(keyNameLectureTheatres);
				}

				OnExitMap();
			}
			else if(entityDoorLectureTheatre1 == entity)
			{
				entityDoorLectureTheatre1 = null;
			}
			else if(entityDoorLectureTheatre2 == entity)
			{
				entityDoorLectureTheatre2 = null;
			}

			// Runs after every door, including the call that nulls the second lecture door; the
			// ContainsKey guard skips removal once the key is already gone.
			if(entityDoorLectureTheatre1 == null &&
				entityDoorLectureTheatre2 == null &&
				player.ItemCarrierComponentLookup.ContainsKey(keyNameLectureTheatres))
			{
				player.ItemCarrierComponentLookup.Remove(keyNameLectureTheatres);
			}
		}

		public override void OnKilledEntity(Entity entity)
		{
			base.OnKilledEntity(entity);
		}

		public override string MusicName()
		{
			return "ZodiacHolloman_Conversation";
		}

		/// <summary>
		/// Sends five lines of text to the TV panel along with its backdrop texture.
		/// </summary>
		public void OnWatchTv(object sender, EventArgs args)
		{

			List<string> texts = new List<string>();
			texts.Add("Wail, for the day of the Lord is near; as destruction from the Almighty it will come!");
			texts.Add("For then there will be great tribulation, such as has not been from the beginning of the world until now, no, and never will be.");
			texts.Add("They will make war on the Lamb, and the Lamb will conquer them, for he is Lord of lords and King of kings, and those with him are called and chosen and faithful.");
			texts.Add("And the great dragon was thrown down, that ancient serpent, who is called the devil and Satan, the deceiver of the whole world, he was thrown down to the earth, and his angels were thrown down with him.");
			texts.Add("That day is the day of the Lord God of hosts, a day of vengeance, to avenge himself on his foes. The sword shall devour and be sated and drink its fill of their blood.");

			mapManager.AddTvPanel("textures/panels/tv_religious", texts);
		}

		public void OnUseComputer1(object sender, EventArgs args)
		{
			// Each computer shows a single fixed email in an email panel.
			mapManager.AddEmailPanel("To : F.S. Clarke\nFrom : William Johnson\n\nHey Fred,\n\nAll hell is breaking loose here. I hope you don't mind but I'm going to make use of that rifle you left here. There are crazies outside shouting and I think I'm going to need it. Wish me luck.\n\nBill");
		}

		public void OnUseComputer2(object sender, EventArgs args)
		{
			mapManager.AddEmailPanel("To : Police Dept\nFrom : S. Howe\n\nSend help immediately. Some of our students seem to have contracted some kind of virus which is affecting their behaviour. This isn't drugs-related, it's something I haven't seen before");
		}

		public void OnExamineWhiteboard1(object sender, EventArgs args)
		{
			// Each whiteboard shows fixed text in an information panel.
			mapManager.AddInformationPanel("Game programming 101\n\nGame programming, a subset of game development, is the software development of video games. Programming requires substantial skill in software engineering as well as specialization in one or more of the following areas, which overlap heavily to create a game: simulation, computer graphics, artificial intelligence, physics, audio programming, and input.");
		}

		public void OnExamineWhiteboard2(object sender, EventArgs args)
		{
			mapManager.AddInformationPanel("World War 2 history\n\nThe Battle of Stalingrad was a major battle of World War 2 in which Nazi Germany and its allies fought the Soviet Union for control of the city of Stalingrad (now Volgograd) in the Soviet Union. Marked by constant close quarters combat and disregard for military and civilian casualties, it is amongst the bloodiest battles in the history of warfare.");
		}

		/// <summary>
		/// Removing the "generator" trigger first makes activation happen once. The exit door then
		/// appears, the mission text switches to leaving, and the indicator fades as the darkness
		/// is lowered.
		/// </summary>
		public void OnActivateGenerator(object sender, EventArgs args)
		{
			base.RemoveEventOnEnteredTile("generator");
			entityDoorExit.Flags.Set(EntityFlag.Visible, true);
			missionTextTitle = "Exit teaching block";
			missionTextInventory = missionTextTitle;
			entityVisualIndicator.FadeAndDie();
			GameBase.ptr.AudioManager.PlaySound("generator", map.MapToWorld(Temp.Point(33, 4)));
			map.FadeDownDarkness();
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

		}

		/// <summary>
		/// Exit tiles do nothing on this map; leaving goes through the exit door, whose OnOpenDoor
		/// branch calls OnExitMap.
		/// </summary>
		public override void OnExitMapTiles(object sender, EventArgs args)
		{
		}

		public override void OnExitMap()
		{
			// Names Ch7Map4 as the next map to load.
			Map.mapToLoad = "Ch7Map4";
		}
	}
}
