/*
 * Builds a vertical menu: Add creates each entry's sprite and text entities, Initialise positions
 * them and puts them in the menu's own EntityManager, and Draw and Update work only on that
 * manager. Update also marks the menu ready, which HandleInput needs before it moves the selection
 * or calls the picked entry's handler.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace _Core
{
    /// <summary>
    /// A vertical menu of text entries on background textures. Up and down move the selection, A picks the entry.
    /// </summary>
    public class UIMenu
    {
        const int EntrySpacing = 8;

        class MenuEntry
        {
            public Entity background;
            public Entity text;
            /// <summary>
            /// May be null; HandleInput then still takes the press but calls nothing.
            /// </summary>
            public EventHandler onSelected;
        }

        List<MenuEntry> entries = new List<MenuEntry>();
        EntityManager entityManager = new EntityManager();
        TextProperties textProperties;
        Vector2 position;
        int selectedIndex;
        bool ready;

        public UIMenu(bool b1, TextProperties properties, Vector2 _position, PlayerIndex player, object x, bool b2)
        {
            textProperties = properties;
            position = _position;
        }

        public Entity Add(string text, EventHandler onSelected, Texture2D background, FontType font)
        {
            MenuEntry entry = new MenuEntry();
            // Created at the origin; Initialise gives the real position, so entries added later
            // appear only after it runs again.
            entry.background = EntityFactory.CreateSpriteCentreOrigin(string.Empty, background, Vector2.Zero);
            // The Centered bit is always added, so the text centres on the same point as its
            // background.
            entry.text = EntityFactory.CreateText(string.Empty, font, Vector2.Zero, text, Color.White, Vector2.Zero, textProperties | TextProperties.Centered);
            entry.onSelected = onSelected;
            entries.Add(entry);
            // The returned text entity is also the sender passed to onSelected.
            return entry.text;
        }

        /// <summary>
        /// Lays the entries out downwards from the menu's position, centred on it.
        /// </summary>
        public void Initialise()
        {
            // Clearing first lets Initialise run again without adding each entity twice.
            entityManager.Clear();
            float y = position.Y;
            foreach (MenuEntry entry in entries)
            {
                float height = entry.background.Texture.Height;
                Vector2 centre = new Vector2(position.X, y + height / 2);
                entry.background.Position = centre;
                entry.text.Position = centre;
                entry.background.FadeInFromLeft();
                entry.text.FadeInFromLeft();
                entityManager.Add(entry.background);
                entityManager.Add(entry.text);
                // With position.Y 100 and heights 40 and 60, the centres come out at 120 and then
                // 178.
                y += height + EntrySpacing;
            }
            selectedIndex = 0;
            // Input stays off until the next Update.
            ready = false;
            UpdateColors();
        }

        public void Clear()
        {
            // Both lists go empty; Add and Initialise build the menu again.
            entries.Clear();
            entityManager.Clear();
        }

        void UpdateColors()
        {
            for (int i = 0; i < entries.Count; i++)
            {
                bool selected = i == selectedIndex;
                // Only the selected entry takes the theme colour; every other text is reset to
                // white.
                entries[i].text.Color = selected ? GameBase.ptr.GetColor(UiComponent.text, UiState.Selected) : Color.White;
            }
        }

        public void Update(GameTime gameTime)
        {
            entityManager.Update(gameTime);
            ready = true;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            entityManager.Draw(spriteBatch);
        }

        /// <summary>
        /// Input is taken from the first update after the menu was laid out, so the press that opened it doesn't pick an entry.
        /// </summary>
        public bool HandleInput(InputState input)
        {
            if (!ready || entries.Count == 0)
            {
                return false;
            }
            if (input.IsRepeatableUp())
            {
                // Adding Count before subtracting keeps the index non-negative: from 0 of 3
                // entries it wraps to 2.
                selectedIndex = (selectedIndex + entries.Count - 1) % entries.Count;
                UpdateColors();
                return true;
            }
            if (input.IsRepeatableDown())
            {
                selectedIndex = (selectedIndex + 1) % entries.Count;
                UpdateColors();
                return true;
            }
            if (input.IsSelectA())
            {
                EventHandler handler = entries[selectedIndex].onSelected;
                if (handler != null)
                {
                    handler(entries[selectedIndex].text, EventArgs.Empty);
                }
                return true;
            }
            return false;
        }
    }
}
