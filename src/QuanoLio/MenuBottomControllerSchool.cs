/*
 * Drives a bottom menu whose entries show an ON or OFF icon and label color, based on the selected
 * menu stored in the static DEFINESchool._currentMenu, so the choice outlives scene loads. On
 * start, through TaskUtil.Delay, an unset menu defaults to LESSON and is only highlighted; a
 * stored LESSON or SETTING is highlighted and its click handler runs. A click handler loads its
 * scene unless that scene is already open. OnDisable repaints the entries from the shared value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

namespace QuanoLio
{
    [System.Serializable]
    public class MenuBottom
    {
        public Image _img;
        public Sprite _spON;
        public Sprite _spOFF;
        public TextMeshProUGUI _txtName;
        public Color _colorON;
        public Color _colorOFF;
        public BottomMenuSchool _typeMenu;

        /// <summary>
        /// A selected entry gets the ON sprite and color, any other entry the OFF pair.
        /// </summary>
        public void OnShowStatus(bool _isSelected)
        {
            _img.sprite = _isSelected ? _spON : _spOFF;
            _txtName.color = _isSelected ? _colorON : _colorOFF;
        }
    }

    public class MenuBottomControllerSchool : MonoBehaviour
    {
        public List<MenuBottom> menuBottoms;

        public GameObject _parentGate;

        public Transform _canvasPopup;

        [SerializeField] private GameObject _objLearnManager;

        // Use this for initialization
        void Start()
        {
            InitData();
        }

        void OnDisable()
        {
            if (DEFINESchool._currentMenu != BottomMenuSchool.NONE)
            {
                InitMenu(DEFINESchool._currentMenu);
            }
        }

        public void InitMenu(BottomMenuSchool _menu)
        {
            DEFINESchool._currentMenu = _menu;

            for (int i = 0; i < menuBottoms.Count; i++)
            {
                // Enum comparison, so any entries sharing the selected _typeMenu are all
                // highlighted.
                menuBottoms[i].OnShowStatus(_menu.Equals(menuBottoms[i]._typeMenu));
            }
        }

        [SerializeField] private RectTransform _rectContent;

        //-- Private
        private void InitData()
        {
            // On PC the content is raised to y = 140, keeping its x.
            if (Define.isPC())
            {
                _rectContent.anchoredPosition = new Vector2(_rectContent.anchoredPosition.x, 140);
            }

            // The selection logic runs through TaskUtil.Delay with a zero delay argument rather
            // than directly inside Start.
            TaskUtil.Delay(this, () =>
            {
                if (DEFINESchool._currentMenu == BottomMenuSchool.NONE)
                {
                    // First use: NONE becomes LESSON and is highlighted without loading any scene.
                    DEFINESchool._currentMenu = BottomMenuSchool.LESSON;
                    InitMenu(DEFINESchool._currentMenu);

                    return;
                }

                switch (DEFINESchool._currentMenu)
                {
                    case BottomMenuSchool.LESSON:
                        InitMenu(DEFINESchool._currentMenu);
                        // OnClickLesson returns early when the home scene is open, so there this
                        // only highlights; elsewhere it loads home.
                        OnClickLesson();
                        break;
                    case BottomMenuSchool.SETTING:
                        InitMenu(DEFINESchool._currentMenu);
                        OnClickSetting();
                        break;
                }
            }, 0);
        }

        //-- End Private

        //-- Public
        public void OnClickLesson()
        {
            // Comparing scene names keeps a tap on the current tab from reloading the scene
            // already shown.
            if (DEFINESchool.getNameScene().Equals(DEFINESchool.SCENE_HOME))
            {
                return;
            }

            DEFINESchool._currentMenu = BottomMenuSchool.LESSON;
            InitMenu(DEFINESchool._currentMenu);
            DEFINESchool.LoadScene(DEFINESchool.SCENE_HOME);
        }

        public void OnClickSetting()
        {
            if (DEFINESchool.getNameScene().Equals(DEFINESchool.SCENE_SETTING))
            {
                return;
            }

            DEFINESchool._currentMenu = BottomMenuSchool.SETTING;
            InitMenu(DEFINESchool._currentMenu);
            DEFINESchool.LoadScene(DEFINESchool.SCENE_SETTING);
        }

        //-- End Public
    }
}
