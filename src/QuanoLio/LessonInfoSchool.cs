using System;
using UnityEngine;

namespace QuanoLio
{
    /// <summary>
    /// The lesson currently selected on the home screen. Reset zeroes the ids, positions and
    /// score and nulls the image, URL, names and path.
    /// </summary>
    [Serializable]
    public class LessonInfoSchool
    {
        public int _id;
        public int _idUnit;
        public int _positionLesson;
        public int _positionUnit;
        public int _score;
        public Sprite _imgLesson;
        public string _urlImg;
        public string _nameUnit;
        public string _nameVI;
        public string _nameEN; 
        public string _path;
        /// <summary>
        /// Called when going back from the lesson list so no earlier selection is carried into the
        /// home scene.
        /// </summary>
        public void Reset()
        {
            _id = 0;
            _idUnit = 0;
            _positionLesson = 0;
            _positionUnit = 0;
            _score = 0;
            _imgLesson = null;
            _urlImg = null;
            _nameVI = null;
            _nameEN = null;
            _nameUnit = null;
            _path = null;
        }
    }
}
