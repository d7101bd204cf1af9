/*
 * A message box: a title, a body and a row of buttons. Its texts are phrase ids, translated through
 * Localization (an id with no phrase is shown as it is). Each button closes the box and then runs
 * its action; a box given no button by the end of its first frame gets the OK button.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TDCore
{
    public class UIMessageBox : MonoBehaviour
    {
        [Serializable]
        public class Content
        {
            public string title;
            public string body;
            public string ok = "OK";
        }

        public Text title;
        public Text body;
        [Tooltip("template of a button: a Button with a Text among its children (may be an inactive child)")]
        public Button buttonPrefab;
        public Transform buttonsPivot;

        private Content _content = new Content();
        private int _buttonsCount;

        private void Start()
        {
            if (_buttonsCount == 0)
                ButtonOk(string.Empty, null);
        }

        public UIMessageBox Build(Content content)
        {
            _content = content ?? new Content();
            title.text = Localization.Translate(_content.title);
            return Body(_content.body, true);
        }

        public UIMessageBox Body(string text, bool translate)
        {
            body.text = translate ? Localization.Translate(text) : text ?? string.Empty;
            return this;
        }

        public UIMessageBox ButtonAdd(string label, UnityAction action, bool translate)
        {
            return AddButton("Button" + label, translate ? Localization.Translate(label) : label ?? string.Empty, action);
        }

        /// <summary>
        /// The OK button; an empty label means the content's ok phrase.
        /// </summary>
        public UIMessageBox ButtonOk(string label, UnityAction action)
        {
            return AddButton("ButtonOk", Localization.Translate(string.IsNullOrEmpty(label) ? _content.ok : label), action);
        }

        private UIMessageBox AddButton(string objectName, string label, UnityAction action)
        {
            var button = Instantiate(buttonPrefab, buttonsPivot, false);
            button.gameObject.SetActive(true);
            button.name = objectName;

            var text = button.GetComponentInChildren<Text>(true);
            if (text != null)
                text.text = label;

            button.onClick.AddListener(() => Close(action));
            _buttonsCount++;
            return this;
        }

        private void Close(UnityAction action)
        {
            gameObject.SetActive(false);
            Destroy(gameObject);
            if (action != null)
                action();
        }
    }
}
