/*
 * Data for one lesson row: names, image URL, score, ids, positions, unit name and completion.
 */
using System;
using UnityEngine;

namespace QuanoLio
{
    [Serializable]
    public class LessonItemInfoSchool
    {
        public string _name;
        public string _nameVi;
        public string _urlImage;
        public int _score;
        public int _idLesson;
        public int _idUnit;
        public int _positionLesson;
        /// <summary>
        /// The lesson list uses this as a 1-based index into its units.
        /// </summary>
        public int _positionUnit;
        public string _nameUnit;
        public bool _isFinished;
    }
}
