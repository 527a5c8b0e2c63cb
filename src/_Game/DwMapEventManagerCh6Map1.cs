/*
 * Scripts one map's puzzle: three keyed map entities give the player a keycard whose description
 * shows a randomly chosen passcode, a key for the office door, and C4 charges. The warehouse door
 * starts as keypad-only; entering the matching passcode turns it into a normal button door, and
 * opening it takes the keycard and sets the next map to load. Each pickup field is set to null and
 * its entity removed from interaction after use, so it pays out once. The camera pans once, on the
 * first update with no cutscene running.
 */
using _Core;
using Microsoft.Xna.Framework;

namespace _Game {
	public class DwMapEventManagerCh6Map1 : MapEventManager {
		private const string itemNameExitKeyCard = "itemNameExitKeyCard";
		private const string itemNameDoorKey = "itemNameDoorKey";
		private const string KeyToOffice = "KeyToOffice";
		private Entity entityDoorExit;
		private Entity entityWithExitMapKeyCard;
		private Entity entityWithC4Explosive;
		private Entity entityDoorOffice;
		private Entity entityWithDoorToOffice;
		private bool cameraPanned;
		/// <summary>
		/// The 9999 default is replaced in the constructor before the keycard or keypad can read
		/// it.
		/// </summary>
		private int passCode = 9999;

		public DwMapEventManagerCh6Map1(Map _map, Chapter _chapter) : base(_map, _chapter) {
			// Pick a random passcode
			passCode = UIKeyPadPanel.GetRandomPasscode();
			missionTextTitle = "Find your way into the warehouse";
			missionTextInventory = missionTextTitle;
			// The doors
			entityDoorExit = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorExit");
			// Keypad-only at first; OnUseKeyPadSuccess swaps these two flags once the code is
			// entered.
			entityDoorExit.Flags.Set(EntityFlag.CanInteractWithButton, false);
			entityDoorExit.Flags.Set(EntityFlag.CanInteractWithKeypad, true);
			entityDoorExit.Description = "WAREHOUSE";
			entityDoorOffice = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorOffice");
			// Stays unusable until interacting with the key holder sets CanInteractWithButton in
			// OnInteract.
			entityDoorOffice.Flags.Set(EntityFlag.CanInteractWithButton, false);
			entityDoorOffice.Description = "OFFICE";
			// Find the keyCard to open the warehouse door
			entityWithExitMapKeyCard = GameBase.ptr.EntityManagerContainer.FromKey("entityWithExitMapKeyCard");
			entityWithExitMapKeyCard.Flags.Set(EntityFlag.CanInteract, true);
			// Find the office key to open the office door
			entityWithDoorToOffice = GameBase.ptr.EntityManagerContainer.FromKey("entityWithDoorToOffice");
			entityWithDoorToOffice.Flags.Set(EntityFlag.CanInteract, true);
			// Find some C4 to blow up the gas canisters
			entityWithC4Explosive = GameBase.ptr.EntityManagerContainer.FromKey("entityWithC4Explosive");
			entityWithC4Explosive.Flags.Set(EntityFlag.CanInteract, true);
			EquipPlayerInventory();
		}

		protected override void EquipPlayerInventory() {
			base.EquipPlayerInventory();
			player.ItemCarrierComponentLookup.Add("item_health", 2);
			player.WeaponsComponentLookup.AddWeapon("weapon_m16");
			AddSilencer();
			// NumWeapons() - 1 is the last slot in the list; with 3 weapons that selects index 2.
			player.WeaponsComponentLookup.ChangeWeaponByIndex(player.WeaponsComponentLookup.NumWeapons() - 1);
			GameBase.ptr.MapManager.weaponPanel.OnChangeWeapon(0);
		}

		public override void OnOpenKeyPad(Entity entity) {
			if (entity == entityDoorExit) {
				// Only the warehouse door opens a keypad, and it checks against the same passCode
				// printed on the keycard.
				mapManager.AddKeyPadPanel(passCode, new System.EventHandler(OnUseKeyPadSuccess), null);
			}
		}

		public void OnUseKeyPadSuccess(object sender, System.EventArgs args) {
			mapManager.RemoveFloatingEntity();
			entityDoorExit.Flags.Set(EntityFlag.CanInteractWithButton, true);
			entityDoorExit.Flags.Set(EntityFlag.CanInteractWithKeypad, false);
		}

		public override bool OnChangeTile(Entity entity) {
			return base.OnChangeTile(entity);
		}

		public override void OnKilledEntity(Entity entity) {
			base.OnKilledEntity(entity);
		}

		public override void OnInteract(Entity entity) {
			if (entityWithExitMapKeyCard == entity) {
				// Get the keycard and give to player
				string itemDescription = $"KEYCARD (passcode : {passCode})";
				string spriteName = "ui_icon_keycard";
				player.ItemCarrierComponentLookup.Add(itemNameExitKeyCard, "Keycard", itemDescription, spriteName);
				mapManager.OnPlayerReceivedItem(spriteName, itemDescription);
				// With the field null, a later interaction with this entity no longer matches and
				// falls through to the base handler.
				entityWithExitMapKeyCard = null;
				RemoveEntityFromInteractionManager(entity);
				mapManager.AddDeadBodyPanel("Looks like this guy was part of the missing patrol. I guess we are heading in the right direction.\n\nI can use his keycard to get into the warehouse.");
				return;
			}
			else if (entityWithC4Explosive == entity) {
				// Locate c4 explosive
				GameBase.ptr.AudioManager.PlayVoice("vo_player_Dw1_found_item_explosives");
				player.ItemCarrierComponentLookup.Add("item_explosive_c4", 5);
				mapManager.OnPlayerReceivedItem("ui_icon_c4", "C4 Explosive");
				entityWithC4Explosive = null;
				RemoveEntityFromInteractionManager(entity);
				return;
			}
			else if (entityWithDoorToOffice == entity) {
				// Find the key to open the office door
				string itemDescription = "Key to Office";
				// Picking up the key is what unlocks the office door, so no keypad step is needed
				// there.
				player.ItemCarrierComponentLookup.Add(KeyToOffice, "Key", itemDescription, "ui_icon_key");
				entityDoorOffice.Flags.Set(EntityFlag.CanInteractWithButton, true);
				mapManager.OnPlayerReceivedKey(itemDescription);
				entityWithDoorToOffice = null;
				RemoveEntityFromInteractionManager(entity);
				return;
			}
			base.OnInteract(entity);
		}

		public override void OnOpenDoor(Entity entity) {
			// Minus a doorkey from inventory key if conditions are met
			if (entityDoorExit == entity) {
				// The keycard is used up here; clearing the field stops this branch from running
				// twice before OnExitMap sets the next map.
				player.ItemCarrierComponentLookup.Remove(itemNameExitKeyCard);
				entityDoorExit = null;
				OnExitMap();
				return;
			}
			else if (entityDoorOffice == entity) {
				// The office door is not an exit, so the key is removed and the map carries on.
				player.ItemCarrierComponentLookup.Remove(KeyToOffice);
				entityDoorOffice = null;
			}
		}

		public override string MusicName() {
			return "ZodiacEgypt_Ambient";
		}

		public override void Update(GameTime gameTime) {
			base.Update(gameTime);
			// Just pan the screen down to show the player exit for a bit and then come back
			if (runningCutscene == false && cameraPanned == false) {
				cameraPanned = true;
				PanCameraToPosition(new Vector2(Map.MapTileSize, Map.MapTileSize));
			}
		}
		public override void OnExitMap() {
			// Only names the next map; no loading happens in this method.
			Map.mapToLoad = "Ch6Map2";
		}
	}
}
