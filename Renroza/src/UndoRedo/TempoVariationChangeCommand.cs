/*
 * Base for tempo change commands. Each subclass asks the tempo track to add or remove a variation
 * at the selected bar and beat, stores the returned snapshot, then calls the base Execute. A null
 * snapshot means nothing changed, so Execute returns null and TryExecute reports failure.
 * Otherwise Update recomputes subdivisions from the snapshot's start bar and redraws tempo.
 */
namespace Renroza.UndoRedo
{

    public abstract class TempoVariationCommand : UndoableCommand
    {
        protected TempoVariationSnapshot _snapshot;

        public override TryExecuteResult TryExecute()
        {
            Selection selection = Execute();
            return new TryExecuteResult(_snapshot != null, selection);
        }

        public override Selection Execute()
        {
            if (_snapshot == null)
            {
                return null;
            }
            return Update();
        }

        public override Selection Unexecute()
        {
            // Undo restores the tempo track from the same snapshot, then runs the same Update.
            TempoTrack.Restore(_snapshot);
            return Update();
        }

        private Selection Update()
        {
            Tablature.UpdateSubdivisions(_snapshot.UpdateFromBarIndex());
            RedrawTempo();
            // Selects by the Index of the first child of the selected beat's first subdivision.
            return new Selection(Track, SelectedBeat[0][0].Index, SelectedNoteIndex);
        }
    }

    public class TransitionTempoVariationCommand : TempoVariationCommand
    {
        public float FromTempo;

        public float ToTempo;

        public int Duration;

        public override Selection Execute()
        {
            _snapshot = TempoTrack.AddProgressiveTempoVariation(SelectedBarIndex, SelectedBeatIndex, FromTempo, ToTempo, Duration);
            return base.Execute();
        }
    }

    public class RemoveTempoVariationCommand : TempoVariationCommand
    {
        public override Selection Execute()
        {
            _snapshot = TempoTrack.RemoveTempoVariation(SelectedBarIndex, SelectedBeatIndex);
            return base.Execute();
        }
    }

    public class ImmediateTempoVariationCommand : TempoVariationCommand
    {
        public float Tempo;

        public override Selection Execute()
        {
            _snapshot = TempoTrack.AddImmediateTempoVariation(SelectedBarIndex, SelectedBeatIndex, Tempo);
            return base.Execute();
        }
    }
}
