/*
 * Runs a tunnel map. The lighting layer brightens as the player moves down the map. Interacting
 * with a vehicle gives the silencer once. Stepping onto the exit tiles plays an engine sound and
 * marks the chapter complete. The constructor computes the darkness threshold and exit tiles that
 * Update and OnExitMapTiles rely on.
 */
using _Core;
using Microsoft.Xna.Framework;

namespace _Game
{
    public class DwMapEventManagerCh2Map3 : MapEventManager
    {
        private float darknessYPos = 0;               // The Y position at which the lighting layer starts to disappear and show the world behind it.
        /// <summary>
        /// Holds 1 / darknessYPos, so a distance can be scaled to 0..1 with a multiply instead of a
        /// divide.
        /// </summary>
        private float darknessYPosMultiplier = 0;
        public DwMapEventManagerCh2Map3(Map _map, Chapter _chapter) : base(_map, _chapter)
        {
            map.ActivateLightMask();
            map.DarknessLevel = 0;

            darknessYPos = (Map.MapTileSize * 15);
            darknessYPosMultiplier = 1.0f / darknessYPos;

            // Fills exitTiles from the 4x4 tile rectangle whose corner is at tile (4,2).
            SpatialHelper.RectangleAsPoints(new Rectangle(4, 2, 4, 4), exitTiles);


            missionTextTitle = "Get through the tunnel";
            missionTextInventory = missionTextTitle;
        }

        public override bool OnChangeTile(Entity entity)
        {
            return base.OnChangeTile(entity);
        }

        public override void OnInteract(Entity entity)
        {
            // Only runs while the player has no silencer. The vehicle is then removed from
            // interaction, and base handling is skipped.
            if (entity.IsVehicle() && !player.ItemCarrierComponentLookup.ContainsKey("item_silencer"))
            {
                base.OnReceivedSilencer();
                RemoveEntityFromInteractionManager(entity);
                return;
            }

            base.OnInteract(entity);
        }

        public override string MusicName()
        {
            return "ZodiacLabs_Ambient";
        }

        private void UpdateMapDarknessLevel()
        {
            if (player.Position.Y >= darknessYPos)
            {
                map.DarknessLevel = 1;
            }
            else
            {
                float diff = darknessYPos - player.Position.Y;
                // Darkness rises linearly with Y. With the threshold at 15 tiles, a player at tile
                // 5 gives diff = 10 tiles and a level of 1 - 10/15 ≈ 0.33.
                map.DarknessLevel = 1 - (diff * darknessYPosMultiplier);
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            UpdateMapDarknessLevel();
        }

        public override Vector2 CameraPosition()
        {
            // Points the camera one tile above the player.
            return Temp.Vector2(player.Position.X, player.Position.Y - Map.MapTileSize);
        }

        public override void OnExitMapTiles(object sender, System.EventArgs args)
        {
            GameBase.ptr.AudioManager.PlaySound("car_start");
            OnExitMap();
        }

        public override void OnExitMap()
        {
            Map.mapToLoad = Map.ChapterCompleted;
        }
    }
}
