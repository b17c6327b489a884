using garvoVo.Logic.ABV.AI;
using garvoVo.Logic.ABV.Model;
using Assets.Scripts.AIBehaveRuntime;

/// <summary>The holder of the client's games; MessageManager calls it GameHolder.</summary>
public class MainGameHolder : GameHolderBase<Game, Player, Statistics>
{
    public static new MainGameHolder Instance { get { return zfMonoBehaviourSingleton<MainGameHolder>.Instance; } }
    public static new MainGameHolder _ { get { return Instance; } }
}

namespace Assets.Scripts.AIBehaveRuntime
{
    public class AIObject : IAIObject<IabvAI>
    {
        public AIObject(IabvAI ai) { AI = ai; }
        public IabvAI AI { get; }
    }

    /// <summary>One AI per seat: seat 0 plays player one, seat 1 the other player.</summary>
    public class AIHolder : AIHolderBase<IAIObject<IabvAI>, IabvAI>
    {
        readonly IAIObject<IabvAI>[] seats = { new AIObject(new ABVTemplateAI()), new AIObject(new ABVHannoAI()) };

        public static new AIHolder Instance { get { return zfMonoBehaviourSingleton<AIHolder>.Instance; } }

        public override IAIObject<IabvAI> SelectedAI(int seat) { return seats[seat]; }
    }
}
