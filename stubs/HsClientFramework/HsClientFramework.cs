// Stand-in for the framework of the home-automation touch-panel client (hs_client_framework,
// hs_client_framework.UI and the client's hsclient_main), the host program that loads quad plug-ins
// such as qcexe_quad. It belongs to that program and is served nowhere. This file holds only what
// qcexe_quad calls: the quad interface, the client's environment (tags, system id, main canvas),
// plain WPF controls built from design data, translation and logging. Each create puts a plain WPF
// element on the canvas that it is given, and clear takes it off; translate hands back its key.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace hsclient_main
{
    /// <summary>
    /// The client program's API object; qcexe_quad names it but calls none of it.
    /// </summary>
    public class HSA_API
    {
    }
}

namespace hs_client_framework
{
    /// <summary>
    /// A quad plug-in as the client drives it: design and project data, init, run on its canvas,
    /// show, and halt.
    /// </summary>
    public interface IQuadContent
    {
        int _id { get; set; }
        string _title { get; set; }
        void onBroadcast(string _msg, string _value);
        void onAbortAction();
        void onHaltPlugin();
        void onSetConfigState(bool _state);
        void onDesignData(byte[] _data);
        void onProjectData(byte[] _data);
        void onUserDefData(byte[] _data);
        void init(int _id, string _titel);
        void run(Canvas _display);
        void show(int _pos);
    }

    /// <summary>
    /// The client's environment: its tags (home-automation values by id), the system id and the
    /// main canvas. Writing a tag calls whoever registered for it.
    /// </summary>
    public class CQuadEnvironment
    {
        public delegate void DelegateOnTagChanged(int _tagId, double _numValue, string _textValue);

        public static CQuadEnvironment _item = new CQuadEnvironment();

        public string systemId = Environment.MachineName;
        public Canvas mainCanvas;

        private Dictionary<int, List<DelegateOnTagChanged>> m_listeners = new Dictionary<int, List<DelegateOnTagChanged>>();

        public void registerTag(int _tagId, DelegateOnTagChanged _onChanged)
        {
            if (!m_listeners.ContainsKey(_tagId))
            {
                m_listeners[_tagId] = new List<DelegateOnTagChanged>();
            }
            m_listeners[_tagId].Add(_onChanged);
        }

        public void writeTagNum(int _tagId, double _value)
        {
            List<DelegateOnTagChanged> listeners;
            if (m_listeners.TryGetValue(_tagId, out listeners))
            {
                foreach (DelegateOnTagChanged onChanged in listeners)
                {
                    onChanged(_tagId, _value, _value.ToString(CultureInfo.InvariantCulture));
                }
            }
        }
    }

    /// <summary>
    /// An entry of the client's lists.
    /// </summary>
    public class CListeDataItem
    {
    }

    public static class CTranslate
    {
        /// <summary>
        /// The client looks the key up in its language files; this stand-in has none.
        /// </summary>
        public static string translate(string _key)
        {
            return _key;
        }
    }

    public static class CLog
    {
        public static void logError(string _text)
        {
            Console.Error.WriteLine("ERROR " + _text);
        }

        public static void logInfo(string _text)
        {
            Console.WriteLine("INFO " + _text);
        }
    }
}

namespace hs_client_framework.UI
{
    /// <summary>
    /// Where a control stands, read from the attributes left, top, width and height of its design
    /// element; the reader stays on that element.
    /// </summary>
    public class CControlData
    {
        public double left;
        public double top;
        public double width;
        public double height;

        public CControlData(XmlReader _reader)
        {
            left = Number(_reader, "left");
            top = Number(_reader, "top");
            width = Number(_reader, "width");
            height = Number(_reader, "height");
        }

        private static double Number(XmlReader _reader, string _name)
        {
            string value = _reader.GetAttribute(_name);
            return value == null ? double.NaN : double.Parse(value, CultureInfo.InvariantCulture);
        }
    }

    public class CButtonData : CControlData
    {
        public string text;

        public CButtonData(XmlReader _reader) : base(_reader)
        {
            text = _reader.GetAttribute("text");
        }
    }

    public class CIconVectorData : CControlData
    {
        public string icon;

        public CIconVectorData(XmlReader _reader) : base(_reader)
        {
            icon = _reader.GetAttribute("icon");
        }
    }

    public class CTextData : CControlData
    {
        public string text;

        public CTextData(XmlReader _reader) : base(_reader)
        {
            text = _reader.GetAttribute("text");
        }
    }

    /// <summary>
    /// A control on a canvas: its element is placed as its data says, and clear takes it off.
    /// </summary>
    public class CBaseControl
    {
        protected Canvas m_canvas;
        protected FrameworkElement m_element;

        protected CBaseControl(CControlData _data, Canvas _canvas, FrameworkElement _element)
        {
            m_canvas = _canvas;
            m_element = _element;
            Canvas.SetLeft(_element, _data.left);
            Canvas.SetTop(_element, _data.top);
            _element.Width = _data.width;
            _element.Height = _data.height;
            _canvas.Children.Add(_element);
        }

        public void clear()
        {
            m_canvas.Children.Remove(m_element);
        }
    }

    public class CButton : CBaseControl
    {
        public delegate void DelegateOnClick();

        private CButton(CButtonData _data, Canvas _canvas, Button _button) : base(_data, _canvas, _button)
        {
        }

        public static CButton create(CButtonData _data, Canvas _canvas, DelegateOnClick _onClick)
        {
            Button button = new Button();
            button.Content = _data.text;
            button.Click += (sender, e) => _onClick();
            return new CButton(_data, _canvas, button);
        }
    }

    /// <summary>
    /// A control that shows a line of text.
    /// </summary>
    public class CTextControl : CBaseControl
    {
        protected CTextControl(CControlData _data, Canvas _canvas, string _text) : base(_data, _canvas, new TextBlock())
        {
            Text = _text;
        }

        protected string Text
        {
            get { return ((TextBlock)m_element).Text; }
            set { ((TextBlock)m_element).Text = value; }
        }
    }

    /// <summary>
    /// An icon; the stand-in has no vector icons and shows the icon's key.
    /// </summary>
    public class CIconVector : CTextControl
    {
        private CIconVector(CIconVectorData _data, Canvas _canvas) : base(_data, _canvas, _data.icon)
        {
        }

        public string _icon
        {
            get { return Text; }
            set { Text = value; }
        }

        public static CIconVector create(CIconVectorData _data, Canvas _canvas)
        {
            return new CIconVector(_data, _canvas);
        }
    }

    public class CText : CTextControl
    {
        private CText(CTextData _data, Canvas _canvas) : base(_data, _canvas, _data.text)
        {
        }

        public string _text
        {
            get { return Text; }
            set { Text = value; }
        }

        public static CText create(CTextData _data, Canvas _canvas)
        {
            return new CText(_data, _canvas);
        }
    }
}
