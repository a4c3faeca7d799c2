// Stand-in for the app's backend: learning progress (profile, up_point, energy vote, lesson report) from the account's scores.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Server
{
    public sealed partial class BackendServer
    {
        private void AddProgressRoutes()
        {
            routes["/api/profile_user"] = ProfileUser;
            routes["/api/up_point"] = UpPoint;
            routes["/api/update_energy_vote"] = UpdateEnergyVote;
            routes["/api/lesson_report"] = LessonReport;
        }

        /// <summary>ProfileUser of headers profileid/userid (+ token): school info, per-level progress and the last lesson.</summary>
        private object ProfileUser(Request request)
        {
            Account account = ProgressAccount(request, "profileid", "userid");
            if (account == null) return new { resultCode = 0, message = "unknown profile or wrong token" };

            var levelInfosSchool = new Dictionary<string, object>();
            foreach (JToken level in (JArray)content.Levels["school"] ?? new JArray())
            {
                int levelId = (int)level["id"];
                levelInfosSchool[levelId.ToString()] = LevelInfo(account, levelId);
            }
            object lastLog = account.LastLessonId == 0 ? null : new
            {
                levelid = account.LastLevelId, unitid = account.LastUnitId, lessonid = account.LastLessonId
            };
            return new
            {
                resultCode = 1,
                is_new_version_over2024 = false,
                is_flow_math_business = false,
                data = new
                {
                    id = account.ProfileId,
                    fullname = account.FullName,
                    birthday = account.Birthday,
                    gender = account.Gender,
                    unlockedStickers = account.UnlockedStickers,
                    schoolInfo = new { school_start_level = account.SchoolStartLevel, school_current_class = account.SchoolClass },
                    levelInfos = new Dictionary<string, object>(),
                    levelInfosClass = new Dictionary<string, object>(),
                    levelInfosSchool,
                    schoolLastLog = lastLog
                }
            };
        }

        /// <summary>
        /// One school level as the profile reports it: a part's point is its uploaded score; a lesson's point is the
        /// mean of its scored parts; a lesson is finished when all its parts are scored, a level when all its lessons are.
        /// </summary>
        private object LevelInfo(Account account, int levelId)
        {
            List<PartScore> scores = account.PartScores.Values.Where(s => s.LevelId == levelId).ToList();
            var partPoints = scores.ToDictionary(s => s.PartId.ToString(), s => s.Score);
            var lessonPoints = scores.GroupBy(s => s.LessonId).ToDictionary(g => g.Key.ToString(), g => g.Average(s => s.Score));
            List<int> lessons = content.LessonsOf(levelId);
            var lessonFinished = lessons.Where(lesson => Finished(account, lesson)).Select(lesson => lesson.ToString()).ToList();
            int words = scores.SelectMany(Results).Select(r => r.content).Where(c => !c.Contains(' ')).Distinct().Count();
            return new
            {
                isFinishedLevel = lessons.Count > 0 && lessonFinished.Count == lessons.Count,
                totalWordLearned = words,
                lessonFinished,
                lessonPoints,
                partPoints
            };
        }

        /// <summary>A lesson is finished when all its parts are scored.</summary>
        private bool Finished(Account account, int lessonId)
        {
            return content.PartsOf(lessonId).Count > 0 && content.PartsOf(lessonId).All(p => account.PartScores.ContainsKey((int)p["id"]));
        }

        /// <summary>
        /// The score of a part, from form fields or headers: idStudent (profile id) / accountId / userid, token,
        /// speakingType (level id), idUnit, idLesson, idPart, score, arrSteps (JSON).
        /// </summary>
        private object UpPoint(Request request)
        {
            Account account = ProgressAccount(request, "accountId", "idStudent", "profileid", "userid");
            if (account == null) return Fail("unknown student or wrong token");
            int partId = request.GetInt("idPart", "partId");
            var (part, lessonId) = content.FindPart(partId);
            if (part == null) return Fail("unknown part " + partId);

            var (levelId, unitId) = content.PlaceOf(lessonId);
            if (levelId == 0) levelId = request.GetInt("speakingType", "levelId");
            JObject steps = new JObject();
            string stepsJson = request.GetAny("arrSteps", "stepsJson");
            if (!string.IsNullOrEmpty(stepsJson))
            {
                try { steps = JObject.Parse(stepsJson); } catch (Exception) { return Fail("arrSteps is not JSON"); }
            }
            string scoreText = request.Get("score") ?? "0";
            if (!float.TryParse(scoreText, NumberStyles.Float, CultureInfo.InvariantCulture, out float score) &&
                !float.TryParse(scoreText, NumberStyles.Float, CultureInfo.CurrentCulture, out score))
            {
                return Fail("score is not a number");
            }
            if (float.IsNaN(score) || float.IsInfinity(score)) score = 0;

            account.PartScores[partId] = new PartScore
            {
                LevelId = levelId, UnitId = unitId, LessonId = lessonId, PartId = partId, Score = score, Steps = steps
            };
            account.LastLevelId = levelId;
            account.LastUnitId = unitId;
            account.LastLessonId = lessonId;
            return new { resultCode = 1, message = "saved" };
        }

        /// <summary>The energy stars (0..5) a child gave a lesson: lessonId, stars, and the profile/user id (+ token).</summary>
        private object UpdateEnergyVote(Request request)
        {
            Account account = ProgressAccount(request, "profileid", "userid", "accountId", "idStudent");
            if (account == null) return Fail("unknown profile or wrong token");
            int lessonId = request.GetInt("lessonId", "idLesson");
            if (lessonId <= 0) return Fail("no lesson id");
            account.EnergyVotes[lessonId] = Math.Clamp(request.GetInt("stars", "star", "energy"), 0, 5);
            return new { resultCode = 1, message = "saved" };
        }

        /// <summary>
        /// LessonReport of header lessonid for profileid (+ token), from the scores uploaded for the lesson's parts:
        /// speaking steps (platforms 8, 11) give speaks, drag-and-drop (3) listens, picture choice and story (1, 18)
        /// reads, other games writes; video steps (7, 16) are counted.
        /// </summary>
        private object LessonReport(Request request)
        {
            Account account = ProgressAccount(request, "profileid", "userid");
            if (account == null) return Fail("unknown profile or wrong token");
            return Report(account, request.GetInt("lessonid"));
        }

        /// <summary>The report of a lesson from the account's scores for its parts (LessonReport, MathReport).</summary>
        private object Report(Account account, int lessonId)
        {
            var reads = new List<object>();
            var listens = new List<object>();
            var writes = new List<object>();
            var speaks = new List<object>();
            var words = new HashSet<string>();
            var sentences = new HashSet<string>();
            int videos = 0;
            foreach (PartScore score in account.PartScores.Values.Where(s => s.LessonId == lessonId))
            {
                foreach (var step in score.Steps)
                {
                    int platform = content.PlatformOf(step.Key);
                    if (platform == 7 || platform == 16) videos++;
                }
                foreach (var (platform, text, point) in Results(score))
                {
                    List<object> list = platform switch
                    {
                        8 or 11 => speaks,
                        3 => listens,
                        1 or 18 => reads,
                        _ => writes
                    };
                    list.Add(new { content = text, point, mp3OfSystem = "/files/blank.wav" });
                    (text.Contains(' ') ? sentences : words).Add(text);
                }
            }
            account.EnergyVotes.TryGetValue(lessonId, out int energy);
            return new
            {
                resultCode = 1,
                message = "",
                data = new
                {
                    lessonId,
                    totalWord = words.Count,
                    totalSentence = sentences.Count,
                    video = videos,
                    energy,
                    reads,
                    listens,
                    writes,
                    speaks
                }
            };
        }

        /// <summary>Each round result in a part's arrSteps: (platform of the step, content, point).</summary>
        private IEnumerable<(int platform, string content, float point)> Results(PartScore score)
        {
            foreach (var step in score.Steps)
            {
                if (!(step.Value?["result"] is JObject result)) continue;
                int platform = content.PlatformOf(step.Key);
                foreach (var round in result)
                {
                    string text = (string)round.Value?["content"];
                    if (string.IsNullOrWhiteSpace(text)) continue;
                    float point = round.Value["point"]?.Type == JTokenType.Float || round.Value["point"]?.Type == JTokenType.Integer
                        ? (float)round.Value["point"] : 0;
                    yield return (platform, text.Trim(), point);
                }
            }
        }
    }
}
