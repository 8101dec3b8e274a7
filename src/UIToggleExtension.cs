/*
 * Mirrors a Toggle's on/off state onto optional objects and graphics. Awake finds the Toggle if
 * none is assigned, subscribes to its value changes and applies the current state once. SetSelect
 * then shows the check mark, hides the background and recolors each listed graphic.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;



public class UIToggleExtension : MonoBehaviour
{
    public Toggle toggle;
    public GameObject checkMark;
    public GameObject background;
    [SerializeField]
    public List<MarkableGraphic> markGraphics = new List<MarkableGraphic>();

    protected void Awake()
    {
        if (toggle == null)
        {
            toggle = GetComponent<Toggle>();
        }
        if (toggle != null)
        {
            toggle.onValueChanged.AddListener(on =>
            {
                SetSelect(on);
            });
            // Applying isOn here is needed because onValueChanged fires only on later changes, so
            // without it the visuals could start out of sync.
            SetSelect(toggle.isOn);
        }
    }

    private void SetSelect(bool select)
    {
        if (checkMark != null)
        {
            checkMark.SetActive(select);

        }
        if (background != null)
        {
            // The background is the inverse of the check mark: on shows the check mark and hides
            // the background.
            background.SetActive(!select);

        }
        for (int i = 0; i < markGraphics.Count; i++)
        {
            if (markGraphics[i] != null)
            {
                markGraphics[i].SetSelect(select);
            }
        }
    }
    [Serializable]
    public class MarkableGraphic
    {
        public Graphic graphic;
        public Color off = Color.gray;
        public Color on = Color.white;
        private Color m_on = Color.white;

        /// <summary>
        /// A null graphic is skipped, and the on or off color replaces the graphic's color
        /// outright.
        /// </summary>
        public void SetSelect(bool select)
        {
            if (graphic != null)
            {
                if (select)
                {
                    graphic.color = on;
                }
                else
                {
                    graphic.color = off;
                }
            }

        }

    }
}
