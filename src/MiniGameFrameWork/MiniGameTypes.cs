using System.Collections.Generic;
using UnityEngine;

namespace MiniGameFrameWork
{
    /// <summary>The stages of an EduMiniGame, in the order it passes through them.</summary>
    public enum GameState
    {
        State_None,
        State_Init,
        State_Idle,
        State_Intro,
        State_GamePlay,
        State_Result,
        State_Quit,
    }

    /// <summary>How a mini-game's turns add up to its final score (its name is sent as typeGame).</summary>
    public enum eGameScoreType
    {
        GAME_RULE_NONE,
        GAME_RULE_CHOOSE_CORRECT_OBJ,
        GAME_SCORE_DRAG,
        GAME_SCORE_EXTRA_ISPEAK,
        GAME_SCORE_FIND_OBJECT,
    }

    /// <summary>How a mini-game's turns end.</summary>
    public enum eGameRuleType
    {
        GAME_RULE_NONE,
        GAME_RULE_CHOOSE_CORRECT_OBJ,
        GAME_RULE_EXTRA_ISPEAK,
        GAME_RULE_PAIRING,
    }

    /// <summary>Which hint the hand shows.</summary>
    public enum eGuildingRuleType
    {
        GAME_RULE_NONE,
        GULDING_OTHER_DRAG,
        GULDING_PAIRING_TAG,
        GULDING_TRUEFAIL_TAP,
        GULDING_OTHER_TAP,
        GULDING_TRUEFAIL_DRAG,
        GULDING_MULTIPLEDRAG,
        GUIDING_DRAG_DRAWING,
    }

    /// <summary>What the player's drag did, told to the characters.</summary>
    public enum eDragAction
    {
        DRAG_BEGIN,
        DRAG_END,
    }

    /// <summary>
    /// The script on each playable object of a bundle mini-game ("MGame_GP_Object"): it hears the
    /// game's state and turns, and is active in the turns it lists (all when none).
    /// </summary>
    public class ActionSequence : MonoBehaviour
    {
        public List<int> mTurns = new List<int>();
        public bool mIsCorrect;
        public string mPairTag = "";
        public bool mIsPairing;
        public GameObject mDragTarget;
        public GameObject mDrawingDragTarget;
        private bool mIsFinished;

        public void OnRecieveGameTurn(int turn)
        {
            gameObject.SetActive(mTurns.Count == 0 || mTurns.Contains(turn));
        }

        public void OnRecieveGameState(GameState state)
        {
            mIsFinished = state == GameState.State_Quit;
        }

        public bool IsHasPairingComponent() => mIsPairing;
        public bool IsContainCorrectAction() => mIsCorrect;
        public bool IsFinished() => mIsFinished;
        public GameObject GetDragTarget() => mDragTarget;
        public GameObject GetDrawingDragTarget() => mDrawingDragTarget;
    }

    /// <summary>A character of a bundle mini-game ("MGame_Char"): plays its animation for the game's state and the player's drags.</summary>
    public class GameCharacterComponent : MonoBehaviour
    {
        public Animator mAnimator;

        public void OnRecieveGameState(GameState state)
        {
            mAnimator?.SetTrigger(state.ToString());
        }

        public void OnUserDragAction(eDragAction action)
        {
            mAnimator?.SetTrigger(action.ToString());
        }
    }

    /// <summary>A draggable object of a bundle mini-game and the objects it may be dropped on.</summary>
    public class DragInteraction : MonoBehaviour
    {
        public List<GameObject> CorrectObjects = new List<GameObject>();
    }
}
