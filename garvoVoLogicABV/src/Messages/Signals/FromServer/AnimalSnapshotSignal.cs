/*
 * Wraps an AnimalSnapshotMessage as a game reply signal. The message constructor stores it in
 * Snapshot, and the empty constructor leaves Snapshot null until it is assigned.
 */
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Games;
using garvoVo.Logic.ABV.Messages.Messages;
namespace garvoVo.Logic.ABV.Messages.Signals.FromServer
{
    public class AnimalSnapshotSignal : garvoVoBaseSignal<AnimalSnapshotSignal>, IGameReplySignal
    {
        public AnimalSnapshotSignal(AnimalSnapshotMessage msg)
        {
            Snapshot = msg;
        }
        public AnimalSnapshotSignal()
        {

        }
        public AnimalSnapshotMessage Snapshot { get; set; }
    }
}
