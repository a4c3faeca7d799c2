/*
 * Serializable containers for grades: GradeTotal holds GradeClass entries, each with a grade name
 * and a list of DataClass class names.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuanoLio
{
    [System.Serializable]
    public class DataClass
    {
        public string nameClass;
    }

    [System.Serializable]
    public class GradeClass
    {
        public string nameGrade;
        public List<DataClass> listClass;
    }

    [System.Serializable]
    public class GradeTotal
    {
        public List<GradeClass> gradeTotal;
    }
}
