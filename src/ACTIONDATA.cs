/*
 * Serializable data classes that describe timed action sequences, with no behaviour of their own.
 * An ActionList holds a play mode, a loop index, a length and its Actions. Each Action has a time
 * and two kinds of step. ObjectEnabled steps pair a GameObject with an EnabledMod and an optional
 * Transform. MonoScript steps pick a MonoBehaviour and a method by index, with an optional bool or
 * int argument chosen by MonoMsgMod.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

    public class ACTIONDATA
    {
        [Serializable]
        public enum PlayMode
        {
            Once,Loop,Custom
        }
        [Serializable]
        public class ActionList
        {
            public PlayMode playMode;
            public int loopIndex;
            public float length;
            public List<Action> action;
            /// <summary>
            /// A new list starts with an empty action collection rather than null, Once mode, and
            /// zero loop index and length.
            /// </summary>
            public ActionList()
            {
                action = new List<Action>();
                playMode = PlayMode.Once;
                loopIndex = 0;
                length = 0;
            }
        }
        [Serializable]
        public class Action
        {
            public float time;
            public List<ObjectEnabled> objectEnabled;
            public List<MonoScript> monoScript;
            /// <summary>
            /// Both step lists start empty rather than null, so callers can add to them at once.
            /// </summary>
            public Action()
            {
                objectEnabled = new List<ObjectEnabled>();
                monoScript = new List<MonoScript>();
            }
        }
        [Serializable]
        public enum EnabledMod
        {
            Renderer_ON, Renderer_OFF, Enabled_ON, Enabled_OFF, Instantiate
        }
        [Serializable]
        public class ObjectEnabled
        {
            public GameObject objects;
            public EnabledMod enabledMode;
            public Transform enabledPos;
            /// <summary>
            /// Only the mode gets a default here; objects and enabledPos stay null until assigned.
            /// </summary>
            public ObjectEnabled()
            {
                enabledMode = EnabledMod.Renderer_ON;
            }
        }

        [Serializable]
        public enum MonoMsgMod
        {
            No_Parameters, Boolean, Integer
        }
        [Serializable]
        public class MonoScript
        {
            public GameObject gameobject;
            public MonoBehaviour[] monos;
            public int monoSelect;
            public string[] method;
            public int methodSelect;
            public MonoMsgMod monoMod;
            public bool boolParameters;
            public int intParameters;
            /// <summary>
            /// The method array and methodSelect are not set here, so method stays null until
            /// assigned.
            /// </summary>
            public MonoScript()
            {
                gameobject = null;
                monos = null;
                monoSelect = 0;
                monoMod = MonoMsgMod.No_Parameters;
                boolParameters = false;
                intParameters = 0;
            }
        }

    }
