/*
 * Holds a list of steps, each pairing an integer id with appearance and ranking times.
 */
using System.Collections.Generic;

public class DatasGameLive
    {
        public List<GameLiveStep> datas { get; set; }
    }




    public class GameLiveStep
    {
        public int id { get; set; }
        public int appearanceTime { get; set; }
        public int rankingTime { get; set; }
    }
