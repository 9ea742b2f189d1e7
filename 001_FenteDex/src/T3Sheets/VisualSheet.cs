/*
 * Holds data for character appearance choices. Each race has a male and a female set, each set has
 * face and hair parts, and each part lists selectable meshes with their textures plus colours.
 * RaceClass picks a set by sex, or a single mesh by sex, body part and index, and returns null
 * whenever that choice does not exist.
 */
using System;
using System.Collections.Generic;
using ZenraLix;
using Common;
using UnityEngine;

namespace T3Sheets
{
    public class VisualColor
    {
        public VisualColor()
        {

        }

    }

    public class MeshClass
    {
        /// <summary>
        /// These initial values are always replaced by the constructor, the class's only one.
        /// </summary>
        public string ShowName = "lovely";
        public string MeshName = "GR_101_F";
        public string Texture = "GR_101_F_1";

        public MeshClass(string show,string mesh,string texture)
        {
            ShowName = show;
            MeshName = mesh;
            Texture = texture;
        }
    }

    public class SexClass
    {
        public BodyClass face = new BodyClass();
        public BodyClass hair = new BodyClass();
    }

    public class BodyClass
    {
        public List<MeshClass> MeshList = new List<MeshClass>();
        /// <summary>
        /// Unity colours offered for this part; getMesh does not read them.
        /// </summary>
        public List<Color> color = new List<Color>();
    }

    public class RaceClass
    {
        public SexClass maleClass = new SexClass();
        public SexClass femalClass = new SexClass();

        /// <summary>
        /// Only Male and Female map to a set; any other ESex value gives null.
        /// </summary>
        public SexClass getSexClass(ESex sex)
        {
            switch (sex)
            {
                case ESex.Male:
                    return maleClass;
                case ESex.Female:
                    return femalClass;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Uses the Sex and Body enums, not ESex. Returns null for a negative n, an n at or past
        /// the list size, or a sex or body value outside male/female and Face/Hair. For example,
        /// with three male faces, n=2 gives the last one and n=3 gives null.
        /// </summary>
        public MeshClass getMesh(Sex sex,Body body,int n)
        {
            if (n<0)
            {
                return null;
            }
            switch (sex)
            {
                case Sex.male:
                    switch (body)
                    {
                        case Body.Face:
                            if (n >= maleClass.face.MeshList.Count)
                            {
                                return null;
                            }
                            return maleClass.face.MeshList[n];
                        case Body.Hair:
                            if (n >= maleClass.hair.MeshList.Count)
                            {
                                return null;
                            }
                            return maleClass.hair.MeshList[n];
                        default:
                            break;
                    }
                    break;
                case Sex.female:
                    switch (body)
                    {
                        case Body.Face:
                            if (n >= femalClass.face.MeshList.Count)
                            {
                                return null;
                            }
                            return femalClass.face.MeshList[n];
                        case Body.Hair:
                            if (n >= femalClass.hair.MeshList.Count)
                            {
                                return null;
                            }
                            return femalClass.hair.MeshList[n];
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
            return null;
        }
    }
}
