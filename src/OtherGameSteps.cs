using UnityEngine;

// Step controllers of the prefab games whose scripts are not in this code: each holds the step id
// the part manager gives it before the prefab is shown.
namespace Game_2
{
    public class BindingDatasGame2 : MonoBehaviour
    {
        [HideInInspector] public int gameID;
    }
}

namespace Game_4
{
    public class BindingDatasGame4 : MonoBehaviour
    {
        [HideInInspector] public int gameID;
    }
}

namespace FlashCardWord
{
    public class GameFlashCardManager : MonoBehaviour
    {
        [HideInInspector] public int gameID;
    }
}

namespace MontageGame
{
    public class GameThuyetTrinhManager : MonoBehaviour
    {
        [HideInInspector] public int gameID;
    }
}

public class NumberController : MonoBehaviour
{
    [HideInInspector] public int gameId;
}

public class Game2NewController : MonoBehaviour
{
    [HideInInspector] public int gameId;
}

public class BindingDatasGame12 : MonoBehaviour
{
    [HideInInspector] public int gameID;
}
