using QuanoLio;

namespace IxtaNix
{
    /// <summary>
    /// The IxtaNix screens' twin of DEFINESchool: the same helpers, plus the English home's scenes
    /// and checks.
    /// </summary>
    public class DEFINE : DEFINESchool
    {
        public static new BottomMenu _currentMenu = BottomMenu.HOME;

        public static string SCENE_HOME_ACCOUNT = Define.SCENE_HOME_ACCOUNT;
        public static string SCENE_CATEGORIES = Define.SCENE_CATEGORIES;
        public static string SCENE_MHBL = Define.SCENE_MHBL_NORMAL_VER_2;
        public static string SCENE_MHBL_FLASHSALE = Define.SCENE_MHBL_FLASH_SALE;

        /// <summary>In a class lesson the part at this index is the call with the teacher.</summary>
        public static int INDEX_PART_JALNENIX_CALL = 4;

        public static bool isJalnenixCall(int index)
        {
            return index == INDEX_PART_JALNENIX_CALL;
        }

        /// <summary>True once the free first lesson (L1) is finished.</summary>
        public static bool isCompleteL1ByMKT()
        {
            return Define.isCompleteFreeTrialLesson();
        }
    }
}
