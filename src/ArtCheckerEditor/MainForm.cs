/*
 * Editor window that shows, under a collapsible header, whether it has focus and how many Update
 * and OnInspectorUpdate calls it has received. The counters live in the window instance and are
 * reset in OnDestroy. DrawHeader is a static helper that draws a toggle-style header. It keeps the
 * header's open state in EditorPrefs under the given key, so the state survives closing the
 * window.
 */
using System.Collections.Generic; //推荐添加，不然某些时候会报错
using UnityEngine;
using UnityEditor;
using PackageEditor;
using PackageEditor.Package.MeshRender;

namespace ArtCheckerEditor
{
    public class MainForm : EditorWindow
    {
        private void OnGUI()
        {
            // The key "MainForm" is read from EditorPrefs, so every window of this type shares one
            // open or closed state.
            if (DrawHeader("MainForm", "MainForm", false, false))
            {
                EditorGUILayout.BeginHorizontal(GUILayout.MinHeight(10f));
                GUILayout.Space(10f);
                EditorGUILayout.HelpBox("当前窗体焦点:" + _isFocus.ToString(), MessageType.Warning);
                GUILayout.Space(10f);
                EditorGUILayout.EndHorizontal();

                EditorGUILayout.BeginHorizontal(GUILayout.MinHeight(10f));
                GUILayout.Space(10f);
                EditorGUILayout.HelpBox("已经更新的次数:" + _updateCount.ToString(), MessageType.Warning);
                GUILayout.Space(10f);
                EditorGUILayout.EndHorizontal();


                EditorGUILayout.BeginHorizontal(GUILayout.MinHeight(10f));
                GUILayout.Space(10f);
                EditorGUILayout.HelpBox("Inspector更新的次数:" + _InspectorUpdateCount.ToString(), MessageType.Warning);
                GUILayout.Space(10f);
                EditorGUILayout.EndHorizontal();
            }
        }

        #region 生命周期函数 

        private int _updateCount = 0;
        private int _InspectorUpdateCount = 0;
        private bool _isFocus = false;

        /// <summary>
        /// Counts calls while the window is open; the help box shows the value as of the last OnGUI
        /// call.
        /// </summary>
        private void Update()
        {
            _updateCount++;
        }
        //检视面板更新的话
        private void OnInspectorUpdate()
        {
            _InspectorUpdateCount++;
        }

        private void OnDestroy()
        {
            _updateCount = 0;
            _InspectorUpdateCount = 0;
        }

        private void OnSelectionChange()
        {
            //Project面板上拣选变化的话
        }

        private void OnFocus()
        {
            _isFocus = true;
        }

        private void OnLostFocus()
        {
            _isFocus = false;
        }

        //Hierarchy有如下变化的话
        //添加/删除GameObject或组件
        //改变GameObject的名称
        //改变GameObject中组件的setting(但是Inspector检视面板改变组件的setting不算在內)
        //调整GameObject在Hierarchy中的父子关系
        private void OnHierarchyChange()
        {

        }

        /// <summary>
        /// 工程有变化
        /// </summary>
        private void OnProjectChange()
        {

        }
        #endregion

        public static bool DrawHeader(string text, string key, bool forceOn, bool minimalistic)
        {
            // The open state defaults to true, so a header with no saved key starts expanded.
            var state = EditorPrefs.GetBool(key, true);

            if (!minimalistic) GUILayout.Space(3f);
            // Collapsed headers get a grey background unless forceOn is set; the colour is set
            // back to white at the end.
            if (!forceOn && !state) GUI.backgroundColor = new Color(0.8f, 0.8f, 0.8f);
            GUILayout.BeginHorizontal();
            // Cleared first so the check below reacts only to this header's toggle.
            GUI.changed = false;

            if (minimalistic)
            {
                // A hair space (0x200A) separates the arrow from the label.
                if (state) text = "\u25BC" + (char)0x200a + text;
                else text = "\u25BA" + (char)0x200a + text;

                GUILayout.BeginHorizontal();
                GUI.contentColor = EditorGUIUtility.isProSkin ? new Color(1f, 1f, 1f, 0.7f) : new Color(0f, 0f, 0f, 0.7f);
                // The toggle is always drawn as on, so a click returns false and flips the state.
                if (!GUILayout.Toggle(true, text, "PreToolbar2", GUILayout.MinWidth(20f))) state = !state;
                GUI.contentColor = Color.white;
                GUILayout.EndHorizontal();
            }
            else
            {
                text = "<b><size=11>" + text + "</size></b>";
                if (state) text = "\u25BC " + text;
                else text = "\u25BA " + text;
                if (!GUILayout.Toggle(true, text, "dragtab", GUILayout.MinWidth(20f))) state = !state;
            }

            // Saved only after a click, so drawing alone never writes EditorPrefs.
            if (GUI.changed) EditorPrefs.SetBool(key, state);

            if (!minimalistic) GUILayout.Space(2f);
            GUILayout.EndHorizontal();
            GUI.backgroundColor = Color.white;
            if (!forceOn && !state) GUILayout.Space(3f);
            // forceOn changes only colour and spacing; the return value is always the stored
            // state, possibly just flipped.
            return state;
        }
    }
}
