/*
 * Event handler for a tunnel map. The constructor makes all corpses interactive, registers the
 * exit tiles, sets the mission, adds an MP5, ammo and two health packs, and switches the player to
 * the last weapon. While not in a cutscene, Update switches on the light mask and measures a
 * darkness band over the last 25 tile rows, repeating this until the scene render target exists.
 * After that it sets DarknessLevel from the player's Y position. Vehicles give a silencer once,
 * ally corpses can give a baseball bat, the first kill plays a voice line, and tutorial players
 * get a siren hint. Leaving loads Ch2Map2.
 */
using System;
using _Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace _Game
{
    public class DwMapEventManagerCh2Map1 : MapEventManager
    {
        // ambient lighting
        private float darknessYPos;
        /// <summary>
        /// Holds 1 / band height, which turns a distance into the band into a 0 to 1 fraction.
        /// </summary>
        private float darknessYPosMultiplier;
        /// <summary>
        /// Ensures the voice line plays only on the first kill.
        /// </summary>
        private bool triggeredVo;
        /// <summary>
        /// Copied from the tutorial setting at construction, so the siren hint appears only in
        /// tutorial games and then at most once.
        /// </summary>
        private bool triggerSirenHelp = GameBase.ptr.Tutorial;

        public DwMapEventManagerCh2Map1(Map _map, Chapter _chapter) : base(_map, _chapter)
        {
            mapManager.AllCorpsesAreInteractive = true;

            // Nine exit tiles along row 3, x = 2 to 10; reaching them ends up in OnExitMap.
            exitTiles.Add(Temp.Point(2, 3));
            exitTiles.Add(Temp.Point(3, 3));
            exitTiles.Add(Temp.Point(4, 3));
            exitTiles.Add(Temp.Point(5, 3));
            exitTiles.Add(Temp.Point(6, 3));
            exitTiles.Add(Temp.Point(7, 3));
            exitTiles.Add(Temp.Point(8, 3));
            exitTiles.Add(Temp.Point(9, 3));
            exitTiles.Add(Temp.Point(10, 3));

            missionTextTitle = "Get through the tunnel";
            missionTextInventory = missionTextTitle;

            // use the last weapon in the player's inventory.
            EquipPlayerInventory();
            player.WeaponsComponentLookup.ChangeWeaponByIndex(player.WeaponsComponentLookup.NumWeapons() - 1);
            GameBase.ptr.MapManager.weaponPanel.OnChangeWeapon(0); // no slide
        }

        private void UpdateMapDarknessLevel()
        {
            // Above the band, or at its top edge, is fully dark. Inside the band, darkness falls
            // linearly: halfway down the 25-row band, height * multiplier is 0.5, giving 0.5; at
            // the bottom edge it gives 0.
            if (player.Position.Y <= darknessYPos)
            {
                map.DarknessLevel = 1.0f;
            }
            else
            {
                float height = player.Position.Y - darknessYPos;

                // 1 is dark, 0 is light.
                map.DarknessLevel = 1.0f - (height * darknessYPosMultiplier);
            }
        }

        protected override void EquipPlayerInventory()
        {
            // The base inventory is equipped first and this map's items are added on top.
            base.EquipPlayerInventory();

            player.WeaponsComponentLookup.AddWeapon("weapon_mp5");
            player.WeaponsComponentLookup.AddAmmo(300);

            player.ItemCarrierComponentLookup.Add("item_health");
            player.ItemCarrierComponentLookup.Add("item_health");
        }

        public override bool OnChangeTile(Entity entity)
        {
            // Only the player triggers the hint, and only above tile row 85; the flag is cleared
            // so it shows once.
            if (triggerSirenHelp && entity.IsPlayer() && entity.PositionTile.Y < 85)
            {
                triggerSirenHelp = false;
                mapManager.AddHelpPanel("textures/panels/ui_blank_panel_medium",
                    string.Empty, "Loud noises will distract and\nconfuse zombies.\n\nThe police car ahead has a\nsiren you could use...");
            }

            return base.OnChangeTile(entity);
        }

        public override void OnKilledEntity(Entity entity)
        {
            // The voice line plays on the first kill reported to this map, whatever was killed.
            if (!triggeredVo)
            {
                triggeredVo = true;
                GameBase.ptr.AudioManager.PlayVoice("vo_player_Dw1_its_so_dark");
            }
            
            base.OnKilledEntity(entity);
        }

        public override void OnInteract(Entity entity)
        {
            // A vehicle gives the silencer only while the player lacks item_silencer; the vehicle
            // then leaves the interaction manager and base handling is skipped.
            if (entity.IsVehicle() && !player.ItemCarrierComponentLookup.ContainsKey("item_silencer"))
            {
                base.OnReceivedSilencer();
                base.RemoveEntityFromInteractionManager(entity);
                return;
            }
            else if (entity.IsCorpse() && entity.WasAlly())
            {
                // If no bat is given, control falls through to the base OnInteract.
                if (base.GiveBaseballBatToPlayer())
                {
                    base.RemoveEntityFromInteractionManager(entity);
                    return;
                }
            }
            
            base.OnInteract(entity);
        }

        public override string MusicName()
        {
            return "ZodiacLabs_Ambient";
        }

        public override void Update(GameTime gameTime)
        {
            // Skipped during cutscenes, which leaves the darkness unchanged.
            if (!runningCutscene)
            {
                // the main scene render target is not created straight away
                if (map.mainSceneRenderTarget == null)
                {
                    // This branch runs on every update until the render target exists, so the
                    // setup repeats until then.
                    map.ActivateLightMask();

                    map.DarknessLevel = 0.0f;
                    // The band starts 25 tile rows above the bottom of the map and runs to the
                    // bottom.
                    darknessYPos = Map.MapTileSize * (map.NumTilesY - 25);
                    float size = (Map.MapTileSize*map.NumTilesY) - darknessYPos;
                    darknessYPosMultiplier = 1.0f / size;
                }
                else
                {
                    UpdateMapDarknessLevel();
                }
            }
            
            base.Update(gameTime);
        }

        public override Vector2 CameraPosition()
        {
            // The camera centres one tile above the player.
            return Temp.Vector2(player.Position.X, player.Position.Y - Map.MapTileSize);
        }

        public override void OnExitMapTiles(object sender, EventArgs args)
        {
            // Routes exit-tile events to OnExitMap, which picks the next map.
            OnExitMap();
        }

        public override void OnExitMap()
        {
            // the player has escaped the tunnel
            Map.mapToLoad = "Ch2Map2";
        }
    }
}
