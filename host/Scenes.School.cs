// The School screens' scenes (level choice, school home, all lessons, account), as their scene files hold them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QuanoLio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;

public static partial class SceneTable
{
    static partial void RegisterSchool()
    {
        Player.RegisterScene("School_Level", () =>
        {
            Dispatchers();
            var level = Player.Spawn<LevelControllerSchool>();
            // The three level items are named "Level 1" to "Level 3" and are listed in _level in
            // that order.
            level._level = new[] { 1, 2, 3 }.Select(i => Player.Spawn<LevelItemSchool>("Level " + i, level.transform)).ToList();
        });

        Player.RegisterScene("School_Home", () =>
        {
            Dispatchers();
            var prefabs = Prefabs();
            var ui = Player.Spawn<HomeUIManagerSchool>();
            ui.Hold("_blockInput", false);
            ui.Set("_panelDownload", DownloadPanel(ui.transform));
            // Both panels are held hidden, and their transforms are kept as parents for the
            // anchors set below.
            Transform homePanel = ui.Hold("_panelHome", false).transform, partPanel = ui.Hold("_panelPart", false).transform;
            ui.Set("_transHome", Player.Spawn("_transHome", homePanel).transform);
            ui.Set("_bottomMenu", BottomMenu().gameObject);
            // Template returns the template's GameObject, so each of these fields is given a
            // GameObject named after the component type.
            ui.Set("_panelToday", Template<HomeTodaySchool>(prefabs));
            ui.Set("_panelEndLevelTotal", Template<HomeEndLevelSchool>(prefabs));
            var vote = Template<PanelVoteEnergy>(prefabs);
            // Passing the vote object goes through the GameObject overload of Children, which
            // spawns "_stars 0" to "_stars 4" under it. Set returns that same object, so
            // _panelVoteEnergy receives the vote object with its stars filled.
            ui.Set("_panelVoteEnergy", vote.Set("_stars", Children<Image>(vote, "_stars", 5)));
            var guide = Template<LearnTutorialPartSchool>(prefabs);
            guide.Set("_OKRPrefab", Template<TextMeshProUGUI>(prefabs));
            ui.Set("_popupLearnGuide", guide);
            var report = Template<LessonReportSchool>(prefabs);
            // Each skill field gets a list of one text, named for example "_txtSkill1 0".
            foreach (var list in new[] { "_txtSkill1", "_txtSkill2", "_txtSkill3" }) report.Set(list, Children<TextMeshProUGUI>(report, list, 1));
            // Each Set returns the report object, so the calls chain. Every star list is spawned
            // under the report, and every line prefab is a separate template in the holder.
            report.Set("_imgLesson", Children<Image>(report, "_imgLesson", 1)).Set("_starDetails", Children<Image>(report, "_starDetails", 3))
                .Set("_starEnergy", Children<Image>(report, "_starEnergy", 5))
                .Set("_speakPrefabs", Template<LineSpeakingSchool>(prefabs)).Set("_listeningPrefabs", Template<LineListeningSchool>(prefabs))
                .Set("_writinggPrefabs", Template<LineWritingSchool>(prefabs)).Set("_readingPrefabs", Template<LineReadingSchool>(prefabs));
            ui.Set("_panelReport", report);

            var home = Player.Spawn<HomeManagerSchool>();
            home.Set("_lessonPrefab", Template<LessonSchool>(prefabs)).Set("_partPrefabs", Template<HomePartSchool>(prefabs))
                .Set("_parentHome", Player.Spawn("_parentHome", homePanel).transform).Set("_transPanelPart", Player.Spawn("_transPanelPart", partPanel).transform);
            home.Hold("_guiding", false);
            // Four part configs are listed in the order WarmUp, Practice, WrapUp, Report.
            home.Set("homePartConfigs", new List<HomePartConfig>
            {
                PartConfig(PART_TYPE.WarmUp, new Color(1f, 0.6f, 0.2f)), PartConfig(PART_TYPE.Practice, new Color(0.2f, 0.6f, 1f)),
                PartConfig(PART_TYPE.WrapUp, new Color(0.4f, 0.8f, 0.3f)), PartConfig(PART_TYPE.Report, new Color(0.9f, 0.3f, 0.5f)),
            });
            Player.Spawn<ProfileRequestController>();
        });

        Player.RegisterScene("School_AllLesson", () =>
        {
            Dispatchers();
            var prefabs = Prefabs();
            var all = Player.Spawn<AllLessonControllerSchool>();
            all.Set("_panelDownload", DownloadPanel(all.transform));
            all.Hold("_objBottom", false);
            // The unit template's _items starts as an empty list before the unit is stored.
            all.Set("_unitPrefab", Template<AllLessonUnit>(prefabs).Set("_items", new List<AllLessonItem>()));
            all.Set("_lessonPrefab", Template<AllLessonItem>(prefabs));
            all.Set("_colorFocus", new Color32(255, 200, 0, 255));
        });

        Player.RegisterScene("School_Account", () =>
        {
            Dispatchers();
            Player.Spawn<HomeAccountSchool>().Hold("_panelLogout", false);
            // The bottom menu is spawned as a root object of this scene, and no field keeps it.
            BottomMenu();
            var chooser = Player.Spawn<HomeChooseTypeSchool>();
            // Three grades are built, each with two classes. For example, "Grade 2" holds the
            // classes "2A" and "2B".
            chooser._gradeData = new GradeTotal
            {
                gradeTotal = new[] { "1", "2", "3" }.Select(g => new GradeClass
                {
                    nameGrade = "Grade " + g, listClass = new[] { "A", "B" }.Select(c => new DataClass { nameClass = g + c }).ToList()
                }).ToList()
            };
            foreach (var list in new[] { "_dropdownGrade", "_dropdownClass" })
            {
                // Each dropdown is held active and gets a hidden item named Template. Set on that
                // GameObject writes the colours into the first MonoBehaviour on it that has those
                // fields, then returns the object, so SetActive chains.
                var item = Player.Spawn("Template", chooser.Hold(list, true).transform, typeof(Toggle), typeof(ItemGradeClassSchool));
                item.Set("_colorSelected", new Color32(255, 200, 0, 255)).Set("_colorTextFade", new Color32(77, 76, 76, 150)).SetActive(false);
            }
        });
    }

    /// <summary>The bottom bar: the lesson and setting tabs, each an icon and a label.</summary>
    static MenuBottomControllerSchool BottomMenu()
    {
        var menu = Player.Spawn<MenuBottomControllerSchool>("BottomMenu");
        // There are two tabs, LESSON and SETTING. Each tab gets an Image named after the tab and a
        // label named tab plus " label". Its sprites are named, for example, "LESSON_on" and
        // "LESSON_off". Its on colour is white and its off colour is Grey.
        menu.menuBottoms = new[] { BottomMenuSchool.LESSON, BottomMenuSchool.SETTING }.Select(tab => new MenuBottom
        {
            _typeMenu = tab, _img = Player.Spawn<Image>(tab.ToString(), menu.transform),
            _txtName = Player.Spawn<TextMeshProUGUI>(tab + " label", menu.transform),
            _spON = new Sprite { name = tab + "_on" }, _spOFF = new Sprite { name = tab + "_off" }, _colorON = Color.white, _colorOFF = Grey,
        }).ToList();
        return menu;
    }

    static readonly Color Grey = new Color(0.6f, 0.6f, 0.6f);

    /// <summary>
    /// The selected colour lies halfway between the normal colour and white, channel by channel,
    /// and its alpha is 1. For example, WarmUp (1, 0.6, 0.2) becomes (1, 0.8, 0.6). The icons are
    /// sprites named after the part type with "_on" or "_off".
    /// </summary>
    static HomePartConfig PartConfig(PART_TYPE type, Color color) => new HomePartConfig
    {
        _partType = type, _iconON = new Sprite { name = type + "_on" }, _iconOFF = new Sprite { name = type + "_off" },
        _colorNormal = color, _colorSelected = new Color((color.r + 1) / 2, (color.g + 1) / 2, (color.b + 1) / 2), _colorDisable = Grey,
    };

    /// <summary>An inactive holder of the scene's prefabs (a root, or under owner): each template is active itself, so its copies wake.</summary>
    static Transform Prefabs(Component owner = null)
    {
        var holder = new GameObject("Prefabs");
        // With no owner the parent is null, so the holder stays a root object. Passing false means
        // the holder does not keep its world position.
        holder.transform.SetParent(owner?.transform, false);
        holder.SetActive(false);
        return holder.transform;
    }

    /// <summary>
    /// The template is named after the type, for example "LessonSchool", and is spawned in the
    /// given holder.
    /// </summary>
    static GameObject Template<T>(Transform prefabs) where T : Component => Player.Spawn(typeof(T).Name, prefabs, typeof(T));

    /// <summary>
    /// This spawns count children named "name 0" to "name count-1" under owner and returns their T
    /// components in that order. A count of zero gives an empty list.
    /// </summary>
    static List<T> Children<T>(Component owner, string name, int count) where T : Component =>
        Enumerable.Range(0, count).Select(i => Player.Spawn<T>($"{name} {i}", owner.transform)).ToList();

    static List<T> Children<T>(GameObject owner, string name, int count) where T : Component => Children<T>(owner.transform, name, count);

    /// <summary>Sets a serialized field, as the scene file does.</summary>
    static T Set<T>(this T owner, string field, object value) where T : class
    {
        // For a GameObject, the target is its first MonoBehaviour whose type has the field. First
        // throws when none has it. Any other owner is written to directly. The owner is returned
        // so calls can chain.
        object target = owner is GameObject g ? g.GetComponents<MonoBehaviour>().First(c => Field(c.GetType(), field) != null) : owner;
        Field(target.GetType(), field).SetValue(target, value);
        return owner;
    }

    static FieldInfo Field(Type type, string name)
    {
        FieldInfo f = null;
        // The loop searches each base type with DeclaredOnly, so private fields declared on a base
        // class are found too. It stops at the most derived type that declares the name.
        for (var t = type; f == null && t != null; t = t.BaseType) f = t.GetField(name, Fields | BindingFlags.DeclaredOnly);
        return f;
    }

    /// <summary>A child object named after the field, holding the components given, that the field holds, shown or hidden.</summary>
    static GameObject Hold(this Component owner, string field, bool active, params Type[] components)
    {
        var child = new GameObject(field, components);
        child.transform.SetParent(owner.transform, false);
        // The field's type decides what is stored. A component field, other than a Transform, gets
        // that component on the child, added when the listed components lack it. A Transform field
        // gets the child's transform, and a GameObject field gets the child itself. For example, a
        // TextMeshProUGUI field held with that component listed adds nothing and stores the listed
        // component.
        var type = Field(owner.GetType(), field).FieldType;
        if (typeof(Component).IsAssignableFrom(type) && !typeof(Transform).IsAssignableFrom(type) && child.GetComponent(type) == null) child.AddComponent(type);
        owner.Set(field, type == typeof(GameObject) ? child : typeof(Transform).IsAssignableFrom(type) ? child.transform : (object)child.GetComponent(type));
        // The field is set before the active flag is applied. A child held with false is hidden
        // from the start.
        child.SetActive(active);
        return child;
    }

    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
}
