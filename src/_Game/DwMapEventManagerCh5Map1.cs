/*
 * Scripts an escort on the approach to a subway entrance. Talking to any survivor holds all
 * survivors in place and makes two door entities, which start with CanOpen cleared, rattle. When
 * the player then reaches tile row 63 or beyond, both doors open and every survivor heads for an
 * escape tile, where each one fades out and leaves the list. The player also gets extra kit, a
 * squad-command help panel appears once after 1.5 seconds of game-logic time, and the three exit
 * tiles lead to Ch5Map2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using _Core;

namespace _Game
{
    public class DwMapEventManagerCh5Map1 : MapEventManager
    {
        /// <summary>
        /// Tile the survivors run to; a survivor arriving there is removed from the map.
        /// </summary>
        Point entitySurvivorEscapeTile;
        /// <summary>
        /// Filled in the constructor and shrunk as survivors escape.
        /// </summary>
        List<Entity> entitySurvivors = new List<Entity>();
        /// <summary>
        /// Both references are cleared after the doors open, which keeps the door-opening branch in
        /// OnChangeTile to a single run.
        /// </summary>
        Entity entityDoorZombie1;
        Entity entityDoorZombie2;
        bool spokenToSurvivors;
        /// <summary>
        /// Milliseconds of game-logic time before the squad help panel appears.
        /// </summary>
        int squadOrderHelpTime = 1500;

        public DwMapEventManagerCh5Map1(Map _map, Chapter _chapter)
            : base(_map, _chapter)
        {
            // instructions
            missionTextTitle = "Take your squad to the subway entrance";
            missionTextInventory = missionTextTitle;

            // The exit is three tiles on row 1, columns 5 to 7.
            exitTiles.Add(new Point(5, 1));
            exitTiles.Add(new Point(6, 1));
            exitTiles.Add(new Point(7, 1));

            entitySurvivorEscapeTile = new Point(15, 81);
            entityDoorZombie1 = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorZombie1");
            entityDoorZombie1.Flags.Set(EntityFlag.CanOpen, false);

            entityDoorZombie2 = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorZombie2");
            entityDoorZombie2.Flags.Set(EntityFlag.CanOpen, false);

            // Collects every ENEMIES_ALLIES entity with the key entitySurvivor into
            // entitySurvivors.
            GameBase.ptr.EntityManagerContainer[(int)_EntityManager.ENEMIES_ALLIES].FromKey("entitySurvivor", entitySurvivors);

            foreach (Entity entity in entitySurvivors)
            {
                entity.Flags.Set(EntityFlag.AllowInteract, true);
                entity.Flags.Set(EntityFlag.AllowConversation, true);
            }

            EquipPlayerInventory();
        }

        /// <summary>
        /// Adds this map's kit on top of the base loadout: health, an M16, C4 charges and a
        /// silencer, then selects the weapon at the highest index.
        /// </summary>
        protected override void EquipPlayerInventory()
        {
            base.EquipPlayerInventory();
            player.ItemCarrierComponentLookup.Add("item_health", 2);
            player.WeaponsComponentLookup.AddWeapon("weapon_m16");
            player.ItemCarrierComponentLookup.Add("item_explosive_c4", 5);
            AddSilencer();
            player.WeaponsComponentLookup.ChangeWeaponByIndex(player.WeaponsComponentLookup.NumWeapons() - 1);
            // The weapon panel is told about weapon 0 after the selection change.
            GameBase.ptr.MapManager.weaponPanel.OnChangeWeapon(0);
        }

        public override bool OnChangeTile(Entity entity)
        {
            // Opens the doors only once: after the survivors were spoken to, with both doors still
            // referenced and the player at row 63 or further down.
            if (entity.IsPlayer() && spokenToSurvivors && entityDoorZombie1 != null && entity.PositionTile.Y >= 63)
            {
                map.OpenDoor(entityDoorZombie1);
                entityDoorZombie1 = null;
                map.OpenDoor(entityDoorZombie2);
                entityDoorZombie2 = null;

                // Every survivor now gets a follow order and AI updates, with the escape tile as
                // its move target.
                foreach (Entity entity2 in entitySurvivors)
                {
                    entity2.AIOrder = AIOrder.FollowEntity;
                    entity2.PositionToMoveTo = map.MapToWorld(entitySurvivorEscapeTile);
                    entity2.Flags.Set(EntityFlag.AllowAIUpdate, true);
                }
            }

            // Any survivor standing on the escape tile fades out and is removed, whichever way it
            // got there.
            if (entitySurvivors.Contains(entity) && entity.PositionTile == entitySurvivorEscapeTile)
            {
                entity.FadeAndDie();
                entitySurvivors.Remove(entity);
            }

            return base.OnChangeTile(entity);
        }

        public override void OnInteract(Entity entity)
        {
            base.OnInteract(entity);
        }

        public override void OnKilledEntity(Entity entity)
        {
            base.OnKilledEntity(entity);
        }

        public override string MusicName()
        {
            return "ZodiacLabs_Ambient";
        }

        public override void OnStartConversation(Entity entity)
        {
            if (entitySurvivors.Contains(entity))
            {
                // Clearing first means only these two lines play, whichever survivor was
                // addressed.
                conversation.Clear();
                conversation.Add(entity, "We've been trapped in here for hours!");
                conversation.Add(player, "The army is just south of here. Follow me, I will lead you back there");
                conversation.Start(entity, OnSpokenToSurvivors, OnSpokenToSurvivors);
            }

            base.OnStartConversation(entity);
        }

        /// <summary>
        /// Runs after the talk: stops all survivors from moving and talking again, starts the door
        /// rattles and sets the flag that OnChangeTile waits for.
        /// </summary>
        void OnSpokenToSurvivors(object sender, EventArgs e)
        {
            foreach (Entity entity in entitySurvivors)
            {
                entity.Flags.Set(EntityFlag.AllowConversation, false);
                entity.Flags.Set(EntityFlag.AllowInteract, false);
                entity.AIOrder = AIOrder.None;
            }

            // Each door vibrates at random with the door_rattle_wood sound, with 500 and 3000
            // passed as the vibration's bounds.
            entityDoorZombie1.AddRandomVibration(500, 3000, "door_rattle_wood");
            entityDoorZombie2.AddRandomVibration(500, 3000, "door_rattle_wood");
            spokenToSurvivors = true;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (CanUpdateGameLogic())
            {
                // The countdown runs only while CanUpdateGameLogic is true; at about 16 ms per
                // frame it reaches 0 after 94 frames, shows the panel, and never runs again
                // because the value stays at or below 0.
                if (squadOrderHelpTime > 0)
                {
                    squadOrderHelpTime -= gameTime.ElapsedGameTime.Milliseconds;
                    if (squadOrderHelpTime <= 0)
                    {
                        // The help text is wrapped at 35 before being put on the very large blank
                        // panel.
                        string textForPanel = StringHelper.Wrap(
                            "Squad members can be given group commands as well as being ordered individually:\n\n" +
                            "DPAD UP - all follow\n" +
                            "DPAD DOWN - all wait\n" +
                            "DPAD LEFT - stealth on\n" +
                            "DPAD RIGHT - stealth off\n\n" +
                            "When in stealth mode allies will only shoot if attacked", 35);

                        mapManager.AddHelpPanel("textures/panels/ui_blank_panel_very_large", string.Empty, textForPanel);
                    }
                }
            }
        }

        public override Vector2 CameraPosition()
        {
            // Centres the camera one tile above the player.
            return Temp.Vector2(player.Position.X, player.Position.Y - Map.MapTileSize);
        }

        public override void OnExitMapTiles(object sender, EventArgs args)
        {
            OnExitMap();
        }

        /// <summary>
        /// Both exit paths lead to Ch5Map2.
        /// </summary>
        public override void OnExitMap()
        {
            Map.mapToLoad = "Ch5Map2";
        }
    }
}
