// Stand-in for the maker's shared logic library: signal bases (garvoVo.BaseLogic.garvoVoMessaging) and the web-service command base (garvoVo.Logic.Base.garvoVoApiCommands).
namespace garvoVo.BaseLogic.garvoVoMessaging.Signals
{
    public abstract class garvoVoBaseSignal<T> where T : garvoVoBaseSignal<T>
    {
    }
}

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Games
{
    public interface IGameReplySignal { }
}

namespace garvoVo.Logic.Base.garvoVoApiCommands
{
    public abstract class IddNetApiCommand
    {
        public abstract string Command { get; }
    }
}
