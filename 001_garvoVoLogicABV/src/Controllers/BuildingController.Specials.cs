using System;
using garvoVo.Logic.ABV.Model;

namespace garvoVo.Logic.ABV.Controllers
{
    public static partial class BuildingController
    {
        private static Building CreateSpecialBuilding(BuildingType type)
        {
            throw new Exception("Unknown building " + type);
        }
    }
}
