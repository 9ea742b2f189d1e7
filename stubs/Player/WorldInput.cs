// Stand-in for a finger on the device's screen over the 3D world (part of the player host): world taps, the virtual
// joystick, long presses and drags go in through the EasyTouch/EasyJoystick stand-ins that the client listens to
// (CustomJoystickInput); NGUI drag and drop and double clicks through UICamera. Also lists the entities the client holds
// near the player for `show` (slot, kind, name, position; the objects, such as the pet house's pets, by o<slot>), so that a
// tap can name them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FenteDex;
using UnityEngine;

namespace HeadlessPlayer
{
    public static class WorldInput
    {
        /// <summary>Entities further than this from the player (metres) are not listed.</summary>
        public const float NearDistance = 60f;

        /// <summary>The player's entity, null before the world.</summary>
        static UserEntity User()
        {
            return Singleton<UserController>.GetInstance().mUser;
        }

        /// <summary>The entity lines of `show`: one an entity near the player, the player first.</summary>
        public static string DescribeEntities()
        {
            UserEntity user;
            try { user = User(); } catch (Exception) { return ""; }
            if (user == null) return "";
            StringBuilder sb = new StringBuilder();
            Vector3 me = user.GetPosition();
            EntityCL[] list = Singleton<EntityManager>.GetInstance().entityList;
            for (int i = 0; i < list.Length; i++)
            {
                EntityCL e = list[i];
                if (e == null) continue;
                Vector3 p = e.GetPosition();
                if (e != user && (new Vector3(p.x - me.x, 0f, p.z - me.z)).magnitude > NearDistance) continue;
                sb.Append("[entity] ").Append(e.GetSlot()).Append(' ').Append(Kind(e)).Append(" \"").Append(Name(e)).Append("\" at ")
                  .Append(F(p.x)).Append(',').Append(F(p.y)).Append(',').Append(F(p.z)).Append('\n');
            }
            EntityCL[] objects = Singleton<EntityManager>.GetInstance().GetObjEntityList();
            for (int i = 0; objects != null && i < objects.Length; i++)
            {
                EntityCL e = objects[i];
                if (e == null) continue;
                Vector3 p = e.GetPosition();
                if ((new Vector3(p.x - me.x, 0f, p.z - me.z)).magnitude > NearDistance) continue;
                sb.Append("[entity] o").Append(i).Append(' ').Append(Kind(e)).Append(" \"").Append(Name(e)).Append("\" at ")
                  .Append(F(p.x)).Append(',').Append(F(p.y)).Append(',').Append(F(p.z)).Append('\n');
            }
            return sb.ToString();
        }

        static string Kind(EntityCL e)
        {
            if (e.IsUser()) return "user";
            if (e.IsPlayer()) return "player";
            if (e.IsItem()) return "item";
            if (e.IsMonster()) return "monster";
            if (e.IsNPC()) return "npc";
            return e.GetEntityType().ToString().ToLowerInvariant();
        }

        static string Name(EntityCL e)
        {
            string n = null;
            try { n = e.GetShortName(); } catch (Exception) { }
            return ScreenText.Clean(n ?? "");
        }

        static string F(float v)
        {
            return v.ToString("0.0", CultureInfo.InvariantCulture);
        }

        /// <summary>An entity near the player by its slot number or its name (as `show` lists them).</summary>
        public static EntityCL FindEntity(string what)
        {
            UserEntity user = User();
            if (user == null) return null;
            EntityCL[] list = Singleton<EntityManager>.GetInstance().entityList;
            int slot;
            if (int.TryParse(what, NumberStyles.Integer, CultureInfo.InvariantCulture, out slot))
                return slot >= 0 && slot < list.Length ? list[slot] : null;
            foreach (EntityCL e in list)
                if (e != null && Name(e) == what) return e;
            EntityCL[] objects = Singleton<EntityManager>.GetInstance().GetObjEntityList();
            if (objects != null && what.StartsWith("o") && int.TryParse(what.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out slot))
                return slot >= 0 && slot < objects.Length ? objects[slot] : null;
            return null;
        }

        /// <summary>The screen point of a target: "x y" in screen pixels, or an entity (slot or name) at the middle of its
        /// shown object (its collider's bounds when it has one). False with why when there is none.</summary>
        public static bool ScreenPoint(string what, out Vector2 point, out string why)
        {
            point = Vector2.zero;
            why = null;
            string[] parts = what.Split(new char[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
            float x, y;
            if (parts.Length == 2 && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
            {
                point = new Vector2(x, y);
                return true;
            }
            EntityCL e = FindEntity(what);
            if (e == null) { why = "no entity " + Quote(what) + " near the player (show lists them)"; return false; }
            Camera cam = Camera.main;
            if (cam == null) { why = "no world camera"; return false; }
            Vector3 world = e.GetPosition();
            Transform t = e.GetInstance() != null ? e.GetInstance().GetTransform() : null;
            if (t != null)
            {
                world = t.position;
                Collider c = t.GetComponentInChildren<Collider>();
                if (c != null) world = c.bounds.center;
            }
            Vector3 s = cam.WorldToScreenPoint(world);
            if (s.z <= 0f) { why = Quote(what) + " is behind the camera"; return false; }
            point = new Vector2(s.x, s.y);
            return true;
        }

        /// <summary>A tap on the world at a screen point (EasyTouch's touch-down; the mouse is put there too).</summary>
        public static void Tap(Vector2 point)
        {
            Input.mousePosition = new Vector3(point.x, point.y, 0f);
            Gesture g = new Gesture(point, point, Vector2.zero);
            g.touchCount = 1;
            EasyTouch.RaiseTouchDown(g);
        }

        static EasyJoystick Joystick()
        {
            CustomJoystickInput input = Singleton<CustomManager>.GetInstance().CustomJoystickInput;
            return input != null ? input.easyJoystick : null;
        }

        /// <summary>Direction words and angles (degrees clockwise from up) as a unit stick offset.</summary>
        public static bool Direction(string what, out Vector2 dir)
        {
            dir = Vector2.zero;
            float deg;
            switch (what.ToLowerInvariant())
            {
                case "up": case "n": deg = 0f; break;
                case "right": case "e": deg = 90f; break;
                case "down": case "s": deg = 180f; break;
                case "left": case "w": deg = 270f; break;
                default:
                    if (!float.TryParse(what, NumberStyles.Float, CultureInfo.InvariantCulture, out deg)) return false;
                    break;
            }
            float r = deg * Mathf.Deg2Rad;
            dir = new Vector2(Mathf.Sin(r), Mathf.Cos(r));
            return true;
        }

        /// <summary>Pushes the joystick to the rim in dir (the client reads it each frame); Release lets it go.</summary>
        public static bool Push(Vector2 dir)
        {
            EasyJoystick j = Joystick();
            if (j == null) return false;
            j.joystickTouch = dir * j.zoneRadius;
            return true;
        }

        public static void Release()
        {
            EasyJoystick j = Joystick();
            if (j != null) j.joystickTouch = Vector2.zero;
        }

        public static void LongTapStart(Vector2 at)
        {
            Input.mousePosition = new Vector3(at.x, at.y, 0f);
            Gesture g = new Gesture(at, at, Vector2.zero);
            g.touchCount = 1;
            EasyTouch.RaiseLongTapStart(g);
        }

        public static void LongTap(Vector2 start, Vector2 at, Vector2 delta, float time)
        {
            Input.mousePosition = new Vector3(at.x, at.y, 0f);
            Gesture g = new Gesture(start, at, delta);
            g.touchCount = 1;
            g.actionTime = time;
            EasyTouch.RaiseLongTap(g);
        }

        public static void LongTapEnd(Vector2 start, Vector2 at, float time)
        {
            Gesture g = new Gesture(start, at, Vector2.zero);
            g.actionTime = time;
            EasyTouch.RaiseLongTapEnd(g);
        }

        static string Quote(string s)
        {
            return "\"" + s + "\"";
        }
    }
}
