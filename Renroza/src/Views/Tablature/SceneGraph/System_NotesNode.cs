/*
 * Builds and caches the drawing of every note in a system row, keyed by local column and cell. A
 * full rebuild visits every cell, while UpdateSingleNote redraws one cell after an edit. Both
 * paths share CalculateNoteGeometry. CanDraw and GetDrawing are virtual, so a subclass can change
 * which cells are drawn and how.
 */
using Avalonia;
using Avalonia.Media;
using Renroza.ViewModels;
using System.Collections.Generic;

namespace Renroza.Views.Tablature.SceneGraph
{
    public class System_NotesNode : SystemChildNode
    {
        protected Dictionary<string, TablatureNoteDrawing> _map = new Dictionary<string, TablatureNoteDrawing>();

        public System_NotesNode(SystemNode row) : base(row)
        { }

        protected override void RenderInternal(DrawingContext context)
        {
            foreach (var note in _map)
                note.Value.Draw(context);
        }
        protected override void CalculateGeometryInternal()
        {
            _map.Clear();

            for (int colIndex = 0; colIndex < _row.Columns.Count; colIndex++)
            {
                for (int noteIndex = 0; noteIndex < 4; noteIndex++)
                {
                    // An empty temporary notation is passed on a full rebuild, so only cells
                    // holding a note or desired note are drawn.
                    CalculateNoteGeometry(colIndex, noteIndex, "");
                }
            }
        }

        public void UpdateSingleNote(RedrawNoteArgs args)
        {
            int columnToUpdate = -1;
            // Linear search from the global subdivision index to this row's column; an edit
            // outside this row is ignored.
            for (int i = 0; i < Columns.Count; i++)
            {
                if (Columns[i].Index == args.SubdivisionIndex)
                {
                    columnToUpdate = i;
                    break;
                }
            }
            if (columnToUpdate == -1)
                return;

            CalculateNoteGeometry(columnToUpdate, args.NoteIndex, args.TempNotation);
        }

        private void CalculateNoteGeometry(int columnIndex, int noteIndex, string tempNotation)
        {
            var note = Columns[columnIndex][noteIndex];
            var key = $"{columnIndex},{noteIndex}";

            _map.Remove(key); // rest might delete an existing

            if (!CanDraw(note, tempNotation))
                return;

            var rect = _row.GetCellRectFromLocalIndex(columnIndex, note.NoteIndex);
            
            var drawing = GetDrawing(rect, note, tempNotation);

            if (drawing == null)
                return;

            _map[key] = drawing;
        }

        /// <summary>
        /// A cell is drawn if it holds a note or desired note, or if a non-empty temporary notation
        /// was passed for it.
        /// </summary>
        protected virtual bool CanDraw(TablatureNote note, string tempNotation)
            => note.HasNoteOrDesiredNote() || !string.IsNullOrEmpty(tempNotation);

        /// <summary>
        /// May return null, in which case CalculateNoteGeometry leaves the cell without a drawing.
        /// </summary>
        protected virtual TablatureNoteDrawing GetDrawing(Rect rect, TablatureNote note, string tempNotation)
            => TablatureNoteDrawing.GetDrawing(note, rect, tempNotation);
    }
}
