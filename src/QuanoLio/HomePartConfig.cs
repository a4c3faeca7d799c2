/*
 * Inspector settings for one part type: on and off icons plus normal, selected and disabled
 * colors.
 */
using System;
using UnityEngine;

namespace QuanoLio
{
    [Serializable]
    public class HomePartConfig
    {
        public PART_TYPE _partType;
        public Sprite _iconON;
        public Sprite _iconOFF;
        public Color _colorNormal;
        public Color _colorSelected;
        public Color _colorDisable;
    }
}
