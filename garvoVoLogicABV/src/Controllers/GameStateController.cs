/*
 * Clones whole games through a Json.NET serialize-and-deserialize round trip.
 */
using Newtonsoft.Json;
using garvoVo.Logic.ABV.Model;

namespace garvoVo.Logic.ABV.Controllers
{
    public static class GameStateController
    {
        /// <summary>
        /// Auto writes type names for values whose runtime type differs from the declared one, such
        /// as interface-typed actions; Replace overwrites collections that constructors pre-fill.
        /// </summary>
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings()
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        /// <summary>A deep copy of the game without its own previous state.</summary>
        public static Game Copy(Game game)
        {
            // PreviousState is detached so earlier states are not copied; finally restores it even
            // when serialization throws.
            Game previous = game.PreviousState;
            game.PreviousState = null;
            try
            {
                return JsonConvert.DeserializeObject<Game>(JsonConvert.SerializeObject(game, Settings), Settings);
            }
            finally
            {
                game.PreviousState = previous;
            }
        }
    }
}
