/*
 * Data for one unit: 1-based position, id, names, completion and the unit's lessons. The continue
 * flag is passed to each lesson row's ShowData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuanoLio
{
    [Serializable]
    public class UnitInfoSchool
    {
        public int _position;
        public int _idUnit;
        public string _unit;
        public string _unitVi;
        public bool _isAllowShowContinue;
        public bool _isFinished;
        public List<LessonItemInfoSchool> _items = new List<LessonItemInfoSchool>();
    }
}
