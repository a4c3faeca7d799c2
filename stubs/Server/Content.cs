// Stand-in for the app's backend: the lesson content read from the data folder (plain JSON files, read once).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Server
{
    /// <summary>
    /// levels.json   {"school":[Level], "english":[Level], "math":[Level]}
    /// units.json    {"levelId":[{"info":{id,levelId,weekIndex,position,name,nameVi}, "lessons":[{id,position,name,nameVi,imgLearned}]}]}
    /// parts.json    {"lessonId":[{id,partCode,name,urlStickerBg,games:[exerciseId]}]}
    /// games.json    {"exerciseId":{"intro":{audioUrlVn, rounds:[{stickerUrl,questionUrlVn,questionUrlEn,subEn,subVn}]}, "data":Data}}
    /// tutorials.json {"lessonId":{week,name,vocalbulary,sentence,target,urlPdf,urlVideo,stickerFinishUrl}}
    /// categories.json [{categoryType, items:[{categoryId,categoryName,items:[{id,thumbnailPath,name,status,duration}]}]}]
    /// and sticker_topics, config, notifications, popups, words_info, teacher_comment.
    /// </summary>
    internal sealed class Content
    {
        private readonly string folder;

        public Content(string folder)
        {
            this.folder = folder;
            Levels = Object("levels.json");
            Units = Object("units.json");
            Parts = Object("parts.json");
            Games = Object("games.json");
            Tutorials = Object("tutorials.json");
            StickerTopics = Read("sticker_topics.json") as JArray ?? new JArray();
            Config = Object("config.json");
            Notifications = Read("notifications.json") as JArray ?? new JArray();
            Popups = Read("popups.json") as JArray ?? new JArray();
            Categories = Read("categories.json") as JArray ?? new JArray();
            WordsInfo = Object("words_info.json");
            TeacherComments = Object("teacher_comment.json");
        }

        public JObject Levels { get; }
        public JObject Units { get; }
        public JObject Parts { get; }
        public JObject Games { get; }
        public JObject Tutorials { get; }
        public JArray StickerTopics { get; }
        public JObject Config { get; }
        public JArray Notifications { get; }
        public JArray Popups { get; }
        public JArray Categories { get; }
        public JObject WordsInfo { get; }
        public JObject TeacherComments { get; }

        /// <summary>The units of a level, each lesson with its unitId and unit filled in as the app reads them.</summary>
        public JArray UnitsOf(int levelId)
        {
            var units = (JArray)(Units[levelId.ToString()]?.DeepClone() ?? new JArray());
            foreach (JObject unit in units)
            {
                JObject info = (JObject)unit["info"];
                foreach (JObject lesson in (JArray)unit["lessons"] ?? new JArray())
                {
                    lesson["unitId"] = info["id"];
                    lesson["levelId"] = levelId;
                    lesson["unit"] = new JObject
                    {
                        ["id"] = info["id"], ["name"] = info["name"], ["nameVi"] = info["nameVi"], ["position"] = info["position"]
                    };
                }
            }
            return units;
        }

        /// <summary>The lessons of a school level, in order.</summary>
        public List<int> LessonsOf(int levelId)
        {
            return UnitsOf(levelId).SelectMany(u => (JArray)u["lessons"] ?? new JArray()).Select(l => (int)l["id"]).ToList();
        }

        /// <summary>(levelId, unitId) of a lesson, or (0, 0) when no unit lists it.</summary>
        public (int levelId, int unitId) PlaceOf(int lessonId)
        {
            foreach (var level in Units)
            {
                foreach (JToken unit in (JArray)level.Value)
                {
                    if (((JArray)unit["lessons"] ?? new JArray()).Any(l => (int)l["id"] == lessonId))
                    {
                        return (int.Parse(level.Key), (int)unit["info"]["id"]);
                    }
                }
            }
            return (0, 0);
        }

        public JArray PartsOf(int lessonId)
        {
            return Parts[lessonId.ToString()] as JArray ?? new JArray();
        }

        /// <summary>A part and the lesson it belongs to, or null.</summary>
        public (JObject part, int lessonId) FindPart(int partId)
        {
            foreach (var lesson in Parts)
            {
                foreach (JObject part in (JArray)lesson.Value)
                {
                    if ((int)part["id"] == partId) return (part, int.Parse(lesson.Key));
                }
            }
            return (null, 0);
        }

        public JObject Game(int exerciseId)
        {
            return Games[exerciseId.ToString()] as JObject;
        }

        /// <summary>The number before the first dot of a game's platform_code ("8.0" -> 8), or 0.</summary>
        public int PlatformOf(string exerciseId)
        {
            string code = (string)Games[exerciseId]?["data"]?["platform_code"] ?? "";
            return int.TryParse(code.Split('.')[0], out int platform) ? platform : 0;
        }

        private JObject Object(string name)
        {
            return Read(name) as JObject ?? new JObject();
        }

        private JToken Read(string name)
        {
            string path = Path.Combine(folder, name);
            return File.Exists(path) ? JToken.Parse(File.ReadAllText(path)) : null;
        }
    }
}
