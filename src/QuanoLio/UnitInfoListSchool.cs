/*
 * Holds the level's units, and the lesson list builds its unit views in this order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuanoLio
{
    [Serializable]
    public class UnitInfoListSchool
    {
        public List<UnitInfoSchool> _allLesson = new List<UnitInfoSchool>();
    }
}
