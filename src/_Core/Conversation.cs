/*
 * Runs a queued dialogue. Add builds the lines; Start records the speaking NPC and the finish and
 * skip handlers and voices the first line; NextText, PressA and PressB then move through it. End
 * clears the stored handlers before calling the one it was given, so that handler can start a new
 * conversation without its new handlers being wiped. Lines stay queued after the conversation ends
 * until Clear is called, so calling Start again replays them.
 */
using System;
using System.Collections.Generic;

namespace _Core
{
    /// <summary>
    /// A queue of lines, each spoken by an entity; a line may carry one button or a choice of two.
    /// A moves on (or picks the first choice), B skips (or picks the second choice).
    /// </summary>
    public class Conversation
    {
        public class Line
        {
            public Entity Speaker;
            public string Text;
            public string Voice;
            public string Option1Text;
            public EventHandler OnOption1;
            public string Option2Text;
            public EventHandler OnOption2;
        }

        List<Line> lines = new List<Line>();
        int index;
        EventHandler onFinished;
        EventHandler onSkipped;

        public bool IsRunning { get; private set; }
        public Entity Npc { get; private set; }

        public Line CurrentLine
        {
            // Null while not running or once the index passes the last line, which makes PressA
            // and PressB ignore input then.
            get { return IsRunning && index < lines.Count ? lines[index] : null; }
        }

        public void Clear()
        {
            lines.Clear();
        }

        public void Add(Entity speaker, string text)
        {
            Add(speaker, text, null, null, null, null);
        }

        /// <summary>
        /// Sets the voice on the line that the two-argument Add has just appended.
        /// </summary>
        public void Add(Entity speaker, string text, string voiceName)
        {
            Add(speaker, text);
            lines[lines.Count - 1].Voice = voiceName;
        }

        public void Add(Entity speaker, string text, string buttonText, EventHandler onButton)
        {
            Add(speaker, text, buttonText, onButton, null, null);
        }

        /// <summary>
        /// A line with only the first option acts as a single button. Texts and handlers are stored
        /// as given, including nulls.
        /// </summary>
        public void Add(Entity speaker, string text, string option1Text, EventHandler onOption1, string option2Text, EventHandler onOption2)
        {
            Line line = new Line();
            line.Speaker = speaker;
            line.Text = text;
            line.Option1Text = option1Text;
            line.OnOption1 = onOption1;
            line.Option2Text = option2Text;
            line.OnOption2 = onOption2;
            lines.Add(line);
        }

        public void Start(Entity npc, EventHandler _onFinished = null, EventHandler _onSkipped = null)
        {
            Npc = npc;
            onFinished = _onFinished;
            onSkipped = _onSkipped;
            index = 0;
            IsRunning = true;
            // An empty queue ends at once and fires the finish handler, with no voice to play.
            if (lines.Count == 0)
            {
                End(onFinished);
                return;
            }
            PlayVoice();
        }

        void PlayVoice()
        {
            if (lines[index].Voice != null)
            {
                GameBase.ptr.AudioManager.PlayVoice(lines[index].Voice);
            }
        }

        /// <summary>
        /// The handler arrives as a parameter because the fields it would come from are cleared
        /// first.
        /// </summary>
        void End(EventHandler handler)
        {
            IsRunning = false;
            onFinished = null;
            onSkipped = null;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public void NextText()
        {
            if (!IsRunning)
            {
                return;
            }
            // For example, with 3 lines a call at index 2 moves to 3, which ends the conversation
            // and fires the finish handler.
            index++;
            if (index >= lines.Count)
            {
                End(onFinished);
            }
            else
            {
                PlayVoice();
            }
        }

        /// <summary>
        /// Ends the conversation at once.
        /// </summary>
        public void OnFinish(object sender, EventArgs e)
        {
            // If the conversation has already ended, no handler runs, because the fields were
            // cleared by the earlier End.
            End(IsRunning ? onFinished : null);
        }

        /// <summary>
        /// A pressed: the line's first choice or button, or the next line.
        /// </summary>
        public void PressA()
        {
            Line line = CurrentLine;
            if (line == null)
            {
                return;
            }
            // With a first-choice handler, the index is not moved here; advancing or ending is
            // left to that handler.
            if (line.OnOption1 != null)
            {
                line.OnOption1(this, EventArgs.Empty);
            }
            else
            {
                NextText();
            }
        }

        /// <summary>
        /// B pressed: the line's second choice, or skipping the conversation.
        /// </summary>
        public void PressB()
        {
            Line line = CurrentLine;
            if (line == null)
            {
                return;
            }
            // Without a second choice, B ends the conversation through the skip handler rather
            // than the finish handler.
            if (line.OnOption2 != null)
            {
                line.OnOption2(this, EventArgs.Empty);
            }
            else
            {
                End(onSkipped);
            }
        }
    }
}
