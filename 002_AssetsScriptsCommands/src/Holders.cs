using garvoVo.Logic.ABV.AI;
using garvoVo.Logic.ABV.Model;
using Assets.Scripts.AIBehaveRuntime;

/// <summary>The holder of the client's games; MessageManager calls it GameHolder.</summary>
public class MainGameHolder : GameHolderBase<Game, Player, Statistics>
{
    public static new MainGameHolder Instance => zfMonoBehaviourSingleton<MainGameHolder>.Instance;
    public static new MainGameHolder _ => Instance;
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

        public static new AIHolder Instance => zfMonoBehaviourSingleton<AIHolder>.Instance;

        public void SetAI(int seat, IabvAI ai) => seats[seat] = new AIObject(ai);

        public override IAIObject<IabvAI> SelectedAI(int seat) => seats[seat];
    }
}
