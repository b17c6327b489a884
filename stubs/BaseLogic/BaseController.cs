// Stand-in for the maker's shared logic library (garvoVo.BaseLogic.BaseController): the contracts a game's logic controller and message manager fulfil.
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.MatchMaking;

namespace garvoVo.BaseLogic.BaseController
{
    public interface IMessageManagerBase { }

    public interface IGameLogicController<TGame, TPlayer, TStats>
    {
        TGame CreateNewGame(CustomGameDescription gameDescription);
        void StartGame(TGame game, IMessageManagerBase messageManager);
        IAdditionalGameData GetAdditionalGameData(TGame game);
    }
}
