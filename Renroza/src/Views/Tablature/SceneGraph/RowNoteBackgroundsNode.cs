/*
 * Caches one background drawing per note cell of a system row and draws them all on render.
 * CalculateGeometryInternal rebuilds the whole cache by visiting the four cells of each column.
 * UpdateSingleNote refreshes only one cell after an edit. Both go through CalculateNoteGeometry,
 * which keys entries by local column and cell index.
 */
using Avalonia;
using Avalonia.Media;
using Renroza.Core;
using Renroza.ViewModels;
using System.Collections.Generic;

namespace Renroza.Views.Tablature.SceneGraph
{
    public class RowNoteBackgroundsNode : SystemChildNode
    {
        /// <summary>
        /// Keyed by "column,cell" within this row, e.g. "3,1" for the second cell of the fourth
        /// column; a missing key means that cell draws no background.
        /// </summary>
        protected Dictionary<string, Drawing> _map = new Dictionary<string, Drawing>();

        public RowNoteBackgroundsNode(SystemNode row) : base(row)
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
                    CalculateNoteGeometry(colIndex, noteIndex, "");
                }
            }
        }

        public void UpdateSingleNote(RedrawNoteArgs args)
        {
            int columnToUpdate = -1;
            // Maps the edit's global subdivision index to this row's local column; an edit in a
            // subdivision this row doesn't hold leaves the cache unchanged.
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

            // Removing before the checks means a cell that no longer passes CanDraw, or that
            // yields no drawing, ends up empty instead of keeping its previous background.
            _map.Remove(key); //Rest could delete the one that is there

            if (!CanDraw(note, tempNotation))
                return;

            var rect = _row.GetCellRectFromLocalIndex(columnIndex, note.NoteIndex);
            
            var drawing = GetDrawing(rect, note, tempNotation);

            if (drawing == null)
                return;

            _map[key] = drawing;
        }

        protected bool CanDraw(TablatureNote note, string tempNotation)
            => note.Background != RenrozaColor.None;

        protected Drawing GetDrawing(Rect rect, TablatureNote note, string tempNotation)
            => DrawingHelpers.GetNoteBackground(rect, note);
    }
}
