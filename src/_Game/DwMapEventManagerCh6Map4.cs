/*
 * Scripts a warehouse escape. The constructor closes the loading-bay door, makes the key holder
 * interactable, registers examine, computer and TV tile events, and builds exitTiles from six 4x2
 * rectangles. Interacting with the key holder while the player lacks the key opens the loading-bay
 * door and hands over a key. When OnOpenDoor reports that door, the mission text changes to
 * finding a truck. Stepping on any exit tile plays a car start sound and marks the chapter
 * completed.
 */
using Microsoft.Xna.Framework;
using _Core;
using System;
using System.Collections.Generic;

namespace _Game
{
	public class DwMapEventManagerCh6Map4 : MapEventManager
	{
		const string itemNameMainOfficeKey = "itemNameMainOfficeKey";
		/// <summary>
		/// Nulled once OnOpenDoor reports it, so the mission change happens once.
		/// </summary>
		Entity entityDoorLoadingBay;
		Entity entityWithLoadingBayKey;

		public DwMapEventManagerCh6Map4(Map _map, Chapter _chapter) : base(_map, _chapter)
		{
			missionTextTitle = "Find a way out of the warehouse";
			missionTextInventory = missionTextTitle;

			entityDoorLoadingBay = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorLoadingBay");
			entityDoorLoadingBay.Flags.Set(EntityFlag.Open, false);
			entityDoorLoadingBay.Description = "LOADING BAY";

			entityWithLoadingBayKey = GameBase.ptr.EntityManagerContainer.FromKey("entityWithLoadingBayKey");
			entityWithLoadingBayKey.Flags.Set(EntityFlag.InteractWith, true);

			List<Point> points = new List<Point>();
			points.Clear();
			points.Add(Temp.Point(30, 25));
			points.Add(Temp.Point(30, 26));
			AddEventOnEnteredTile("examine_snake", "EXAMINE", OnExamineBoxes, points);

			points.Clear();
			points.Add(Temp.Point(9, 25));
			AddEventOnEnteredTile("computer", "USE COMPUTER", OnUseComputer, points);

			points.Clear();
			points.Add(Temp.Point(12, 20));
			AddEventOnEnteredTile("tv1", "WATCH TV", OnWatchTv1, points);

			// Six 4x2 rectangles starting at x 8, 13, 18, 23, 33 and 38 are passed to
			// RectangleAsPoints with exitTiles, leaving x 27 to 32 out.
			SpatialHelper.RectangleAsPoints(new Rectangle(8, 5, 4, 2), exitTiles);
			SpatialHelper.RectangleAsPoints(new Rectangle(13, 6, 4, 2), exitTiles);
			SpatialHelper.RectangleAsPoints(new Rectangle(18, 5, 4, 2), exitTiles);
			SpatialHelper.RectangleAsPoints(new Rectangle(23, 5, 4, 2), exitTiles);
			SpatialHelper.RectangleAsPoints(new Rectangle(33, 5, 4, 2), exitTiles);
			SpatialHelper.RectangleAsPoints(new Rectangle(38, 5, 4, 2), exitTiles);
		}

		public void OnExamineBoxes(object sender, EventArgs args)
		{
			GameBase.ptr.AudioManager.PlayVoice("vo_player_Dw1_he_looks_like_a_slimey_character");

			string text = "\n\nIt looks like this man tried to hide inside a box!\n\n What kind of slippery character would try to do something like that?";
			mapManager.AddDeadBodyPanel(text);

			// Removing the event makes the body examinable only once.
			RemoveEventOnEnteredTile("examine_snake");
		}

		public void OnWatchTv1(object sender, EventArgs args)
		{
			mapManager.AddTvPanel("textures/panels/tv_news_3", "The local government is urging all citizens to stay indoors. Remain inside your homes and wait for assistance from the police department. On no account go outside of your homes until the disturbances are over.");
		}

		public void OnUseComputer(object sender, EventArgs args)
		{
			mapManager.AddEmailPanel("To : Police station\nFrom : J. Thomson, warehouse manager\n\nCan you send someone over? There's a major commotion at the front of the warehouse, lots of screaming and firing of guns. We think a local gang is trying to break in to rob the place. Come soon, they are trying to break down the doors!");
		}

		public override void OnOpenDoor(Entity entity)
		{
			if (entityDoorLoadingBay == entity)
			{
				missionTextTitle = "Find a working truck and escape";
				missionTextInventory = missionTextTitle;

				entityDoorLoadingBay = null;
			}
		}

		public override bool OnChangeTile(Entity entity)
		{
			return base.OnChangeTile(entity);
		}

		public override void OnInteract(Entity entity)
		{
			// Skipped when the player already holds the key item, which leaves the holder to
			// base.OnInteract.
			if (entityWithLoadingBayKey == entity && player.ItemCarrierComponentLookup.ContainsKey(itemNameMainOfficeKey) == false)
			{
				entityWithLoadingBayKey = null;
				// The door is unlocked by setting its Open flag directly, before the player
				// reaches it.
				entityDoorLoadingBay.Flags.Set(EntityFlag.Open, true);

				string toolTip = "Key to office";
				player.ItemCarrierComponentLookup.Add(itemNameMainOfficeKey, "Key", toolTip, "ui_icon_key");
				// The key notification uses the same tooltip text as the inventory entry.
				mapManager.OnPlayerReceivedKey(toolTip);

				RemoveEntityFromInteractionManager(entity);
			}
			else
			{
				base.OnInteract(entity);
			}
		}

		public override void OnKilledEntity(Entity entity)
		{
			base.OnKilledEntity(entity);
		}

		public override string MusicName()
		{
			return "ZodiacEgypt_Ambient";
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
		}

		public override void OnExitMapTiles(object sender, EventArgs args)
		{
			GameBase.ptr.AudioManager.PlaySound("car_start");
			// OnExitMap then marks the chapter as completed instead of naming another map.
			OnExitMap();
		}

		public override void OnExitMap()
		{
			Map.mapToLoad = Map.ChapterCompleted;
		}
	}
}
