// Stand-in for the app's backend: the content endpoints (levels, units, parts, games, tutorials, config, ...).
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Server
{
    public sealed partial class BackendServer
    {
        private const string Domain = "https://api.lessons-app.example";

        private void AddContentRoutes()
        {
            routes["/api/list_level"] = r => LevelList("english", r);
            routes["/api/list_level_class"] = r => LevelList("english", r);
            routes["/api/list_level_school"] = r => LevelList("school", r);
            routes["/api/list_level_math"] = r => LevelList("math", r);
            routes["/api/list_unit"] = UnitList;
            routes["/api/list_unit_class"] = UnitList;
            routes["/api/list_unit_and_lesson_school"] = UnitList;
            routes["/api/list_unit_math"] = UnitList;
            routes["/api/get_weekly_class"] = WeeklyClass;
            routes["/api/get_weekly_index_class"] = WeeklyClass;
            routes["/api/list_part"] = PartList;
            routes["/api/list_part_weekly"] = PartList;
            routes["/api/list_part_school"] = PartList;
            routes["/api/list_game"] = GameList;
            routes["/api/list_ngam"] = GameList;
            routes["/api/json_game"] = GameJson;
            routes["/api/school_part_info"] = SchoolPartInfo;
            routes["/api/school_tutorial"] = SchoolTutorial;
            routes["/api/get_sticker_topic_class"] = r => content.StickerTopics;
            routes["/api/teacher_comment"] = TeacherComment;
            routes["/api/get_report_math"] = MathReport;
            routes["/api/wordsInfo"] = WordsInfo;
            routes["/api/get_config"] = Config;
            routes["/api/get_notify"] = Notifications;
            routes["/api/get_popup_mkt"] = Popups;
            routes["/api/get_categories"] = r => new { resultCode = 1, data = content.Categories };
            routes["/api/get_data_mhbl"] = r => new { resultCode = 1, message = "" };
            AddProgressRoutes();
        }

        /// <summary>DataHome: {"data":[Level]}; "levelcount" limits the list.</summary>
        private object LevelList(string kind, Request request)
        {
            var levels = (JArray)content.Levels[kind] ?? new JArray();
            int count = request.GetInt("levelcount");
            return new { resultCode = 1, data = count > 0 ? levels.Take(count).ToList() : levels.ToList() };
        }

        /// <summary>DataUnit of the level in header "id": {"data":[{"info":{...},"lessons":[...]}]}.</summary>
        private object UnitList(Request request)
        {
            return new { resultCode = 1, data = content.UnitsOf(request.GetInt("id")) };
        }

        /// <summary>
        /// UserCurrentWeek / WeekIndexByLevel of header userid: the class level the account is in (the last English level
        /// it has scores in, else the first) and its week (of the first unit with an unfinished lesson, else the last).
        /// </summary>
        private object WeeklyClass(Request request)
        {
            Account account = AccountById(request.GetInt("userid"));
            if (account == null) return Fail("unknown user");
            var english = ((JArray)content.Levels["english"] ?? new JArray()).Select(l => (int)l["id"]).ToList();
            int levelId = english.LastOrDefault(id => account.PartScores.Values.Any(s => s.LevelId == id));
            if (levelId == 0) levelId = english.FirstOrDefault();
            JArray units = content.UnitsOf(levelId);
            JToken unit = units.FirstOrDefault(u => u["lessons"].Any(l => !Finished(account, (int)l["id"]))) ?? units.LastOrDefault();
            int weekIndex = (int?)unit?["info"]["weekIndex"] ?? 0;
            return new { resultCode = 1, data = new { currentLevel = levelId, levelId, weekIndex } };
        }

        /// <summary>DataPart of the lesson in header "id": {"info":{"id":lessonId},"parts":[{id,partCode,name,lessonId}]}.</summary>
        private object PartList(Request request)
        {
            int lessonId = request.GetInt("id");
            return new
            {
                resultCode = 1,
                info = new { id = lessonId },
                parts = content.PartsOf(lessonId).Select(p => new
                {
                    id = (int)p["id"], partCode = (string)p["partCode"], name = (string)p["name"], lessonId
                }).ToList()
            };
        }

        /// <summary>
        /// LessonData of the part in the JSON body {"partId":N} (or header "id"):
        /// {"data":{"info":{id,partCode,name,lesson:{id,unitId,levelId}},"games":[{id,platform_code,jsonObj:Data}]}}.
        /// </summary>
        private object GameList(Request request)
        {
            int partId = request.GetInt("partId", "id");
            var (part, lessonId) = content.FindPart(partId);
            if (part == null) return NotFound("unknown part " + partId);
            var (levelId, unitId) = content.PlaceOf(lessonId);
            var games = ((JArray)part["games"] ?? new JArray()).Select(id => (int)id).Select(id => new
            {
                id,
                platform_code = (string)content.Game(id)?["data"]?["platform_code"],
                jsonObj = content.Game(id)?["data"]
            }).ToList();
            return new
            {
                resultCode = 1,
                data = new
                {
                    info = new { id = partId, partCode = (string)part["partCode"], name = (string)part["name"], lesson = new { id = lessonId, unitId, levelId } },
                    games
                }
            };
        }

        /// <summary>DataGame of header "exerciseid": {"data":Data}.</summary>
        private object GameJson(Request request)
        {
            int exerciseId = request.GetInt("exerciseid");
            JObject game = content.Game(exerciseId);
            if (game == null) return NotFound("unknown exercise " + exerciseId);
            return new { resultCode = 1, data = game["data"] };
        }

        /// <summary>School_PartInfo: the part's sticker background and each game's intro audio and rounds.</summary>
        private object SchoolPartInfo(Request request)
        {
            int partId = request.GetInt("partId", "id");
            var (part, _) = content.FindPart(partId);
            if (part == null) return Fail("unknown part " + partId);
            var lstGame = ((JArray)part["games"] ?? new JArray()).Select(id => (int)id).Select(id =>
            {
                JToken intro = content.Game(id)?["intro"];
                var rounds = ((JArray)intro?["rounds"] ?? new JArray()).Select((round, index) => new
                {
                    roundPosition = index + 1,
                    stickerUrl = (string)round["stickerUrl"],
                    questionUrlVn = (string)round["questionUrlVn"],
                    questionUrlEn = (string)round["questionUrlEn"],
                    subEn = (string)round["subEn"],
                    subVn = (string)round["subVn"]
                }).ToList();
                return new { gameId = id, audioUrlVn = (string)intro?["audioUrlVn"] ?? "", roundList = rounds };
            }).ToList();
            return new { resultCode = 1, data = new { partId, urlStickerBg = (string)part["urlStickerBg"] ?? "", lstGame } };
        }

        /// <summary>DataTutorialSchool of the lesson in "lessonId" (or "id").</summary>
        private object SchoolTutorial(Request request)
        {
            int lessonId = request.GetInt("lessonId", "id");
            if (!(content.Tutorials[lessonId.ToString()] is JObject tutorial)) return Fail("no tutorial for lesson " + lessonId);
            var data = (JObject)tutorial.DeepClone();
            data["lessonId"] = lessonId;
            return new { resultCode = 1, data };
        }

        private object TeacherComment(Request request)
        {
            string level = request.Get("level") ?? "1";
            JToken comment = content.TeacherComments[level] ?? content.TeacherComments["1"];
            return new { resultCode = 1, data = comment };
        }

        /// <summary>The math report of the lesson in the JSON body {"partId":lessonId} (or header "id") for header userid (a profile id).</summary>
        private object MathReport(Request request)
        {
            Account account = ProgressAccount(request, "userid");
            if (account == null) return Fail("unknown profile");
            return Report(account, request.GetInt("partId", "id"));
        }

        /// <summary>Dictionary&lt;string, TrueFalse&gt; for the words in header "word" (comma separated).</summary>
        private object WordsInfo(Request request)
        {
            var answer = new JObject();
            foreach (string word in (request.Get("word") ?? "").Split(',').Select(w => w.Trim()).Where(w => w.Length > 0))
            {
                answer[word] = content.WordsInfo[word.ToLowerInvariant()]?.DeepClone() ?? new JObject { ["value"] = false };
            }
            return answer;
        }

        /// <summary>DataCMS / DataConfig: {"code":1,"data":{"configs":[{key,value}],"current_time":"yyyy-MM-dd HH:mm:ss"}}.</summary>
        private object Config(Request request)
        {
            return new
            {
                code = 1,
                resultCode = 1,
                data = new
                {
                    configs = content.Config["configs"] ?? new JArray(),
                    current_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                }
            };
        }

        /// <summary>MainNotification for header "userid": {"code":1,"data":{"notify":[...]}} with each item's read state.</summary>
        private object Notifications(Request request)
        {
            Account account = AccountById(request.GetInt("userid"));
            var notify = content.Notifications.Select(n =>
            {
                var item = (JObject)n.DeepClone();
                item["isRead"] = account != null && account.ReadNotifications.Contains((string)n["id"]);
                return item;
            }).ToList();
            return new { code = 1, resultCode = 1, data = new { notify } };
        }

        /// <summary>DataMKT: {"resultCode":1,"data":[popup]}, the same for everyone.</summary>
        private object Popups(Request request)
        {
            return new { resultCode = 1, data = content.Popups };
        }
    }
}
