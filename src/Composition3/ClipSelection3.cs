/*
 * Keeps one process-wide list of selected clips and mirrors membership on each clip's isSelected
 * and isLastSelected flags. Select and A_Deselect raise selection events, and Select also raises
 * composition events, and both record undo. The final list entry is meant to be the clip flagged
 * as last selected, and SortSelectionByLast restores that order. The Silent helpers change the
 * list without touching flags, events or undo.
 */
using System;
using System.Collections.Generic;
using VirtualStudio3.Base3;

namespace VirtualStudio3.Composition3
{
    public abstract class ClipSelection3
    {
        public static readonly List<CompositionClip3> selection = new List<CompositionClip3>();

        /// <summary>
        /// True for an empty or single-clip selection. Otherwise each clip's type is compared with
        /// the first clip's, stopping at the first mismatch.
        /// </summary>
        public static bool allClipsAreOfSameType
        {
            get
            {
                bool allClipsAreOfSameType = true;
                CompositionClipType3 cType = CompositionClipType3.None;
                for (int i = 0; i < selection.Count; i++)
                {
                    if (i == 0) cType = selection[i].clipType;
                    else if (selection[i].clipType != cType)
                    {
                        allClipsAreOfSameType = false;
                        break;
                    }
                }

                return allClipsAreOfSameType;
            }
        }

        /// <summary>
        /// Null clears the whole selection. With Shift held, clicking an already selected clip
        /// removes it and passes the last-selected flag to the new final entry. Otherwise the clip
        /// is appended, after the selection is cleared when Shift is up, so Select never adds a
        /// duplicate.
        /// </summary>
        public static void Select(CompositionClip3 clip)
        {
            if (clip == null)
            {
                A_Deselect();
                UndoHandler.RecordUndo();
                return;
            }

            if (selection.Contains(clip) && KeyboardInput3.holdShift)
            {
                clip.isSelected = false;
                clip.isLastSelected = false;
                selection.Remove(clip);

                if (selection.Count > 0)
                    selection[selection.Count - 1].isLastSelected = true;

                ApiEvents3.OnSelectionChanged();
                ApiEvents3.OnCompositionChanged();
                
                UndoHandler.RecordUndo();
                return;
            }
            
            // Clears without recording undo, so the single RecordUndo at the end covers this whole
            // click.
            if (!KeyboardInput3.holdShift) A_Deselect(false);

            if (selection.Count > 0) selection[selection.Count - 1].isLastSelected = false;
            selection.Add(clip);
            clip.isSelected = true;
            clip.isLastSelected = true;

            ApiEvents3.OnCompositionChanged();
            ApiEvents3.OnSelectionChanged();
            
            UndoHandler.RecordUndo();
        }

        public static void A_Deselect(bool doRecordUndo = true)
        {
            if (selection.Count == 0) return;
            foreach (CompositionClip3 clip in selection)
            {
                clip.isSelected = false;
                clip.isLastSelected = false;
            }

            selection.Clear();
            ApiEvents3.OnDeselect();
            ApiEvents3.OnSelectionChanged();

            if(doRecordUndo) UndoHandler.RecordUndo();
        }

        /// <summary>
        /// Precondition: the selection must not be empty, because List indexing throws at index -1.
        /// </summary>
        public static CompositionClip3 GetLastClipInSelection() => selection[selection.Count - 1];

        /// <summary>
        /// Appends without a duplicate check, flag changes or events.
        /// </summary>
        public static void AddClipToSelectionSilent(CompositionClip3 clip) => selection.Add(clip);
        
        public static void ClearSilent() => selection.Clear();

        public static void SortSelectionByLast()
        {
            // Example: [A, B, C] with B flagged becomes [A, C, B]. Nothing moves when no clip is
            // flagged or the flagged clip is already last.
            int index = selection.FindLastIndex(clip => clip.isLastSelected);
            if (index >= 0 && index < selection.Count - 1)
            {
                CompositionClip3 c = selection[index];
                selection.RemoveAt(index);
                selection.Add(c);
            }
        }
    }
}
