/*
 * Renders a single text input that a jQuery combobox plugin turns into an editable drop-down in
 * the browser. During PreRender it adds script and stylesheet references to the page header, then
 * registers a startup script that passes the pipe-separated SelectDatas to combobox as a quoted
 * JavaScript array. The entered text is kept in ViewState. On postback, LoadPostData compares the
 * posted value with it, and when it returns true ASP.NET calls RaisePostDataChangedEvent, which
 * raises TextChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


namespace MyWebCtrls
{
    /// <summary>
    /// Markup the designer inserts when the control is dropped from the toolbox; the three
    /// attributes start empty.
    /// </summary>
    [ToolboxData("<{0}:ComboxTextBox JQueryPath=\"\" ComboxPluginPath=\"\" SelectDatas=\"\" runat=\"server\"></{0}:ComboxTextBox>"),
        PersistChildren(false)]
    public class ComboxTextBox : WebControl, IPostBackDataHandler
    {
        private string m_JQueryPath;
        [Description("所引用的 JQuery文件路径(可为空，为空时，必须要在页面中放置jquery文件的引用)")]
        [Category("相关引用文件")]
        [DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute)]
        [Browsable(true)]
        public string JQueryPath
        {
            get { return m_JQueryPath; }
            set
            { m_JQueryPath = value; }
        }
        private string m_ComboxPluginPath;
        [Description("所引用的 JQuery combox插件文件路径(可为空，为空时，必须要在页面中放置 JQuery combox文件的引用)")]
        [Category("相关引用文件")]
        [DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute)]
        [Browsable(true)]
        public string ComboxPluginPath
        {
            get { return m_ComboxPluginPath; }
            set
            { m_ComboxPluginPath = value; }
        }

        private string m_SelectDatas;
        [Description("可供下拉选择的值，多值之间用\"|\"号分隔，如 china|japan|usa|russia ")]
        [Category("相关初始值设定")]
        [DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute)]
        [Browsable(true)]
        public string SelectDatas
        {
            get { return m_SelectDatas; }
            set { m_SelectDatas = value; }
        }

        /// <summary>
        /// Recomputed on every read, so it always returns the same array body that OutputInitJS
        /// embeds in the startup script.
        /// </summary>
        public string FormatedDatas
        {
            get
            {
                return GetDropData();
            }
        }

        private string m_CssPath;
        [Description("控件使用的样式文件路径,为了统一，控件的样式名固定为ComboxTextBoxClass,编写样式文件时需要注意，控件使用input type=\"text\"呈现)")]
        [Category("相关初始值设定")]
        [DefaultValue("jquery.combobox.css")]
        [PersistenceMode(PersistenceMode.Attribute)]
        [Browsable(true)]
        public string CssPath
        {
            get { return m_CssPath; }
            set { m_CssPath = value; }
        }

        private bool m_ShowImage;
        [Description("是否显示图标按钮")]
        [Category("相关初始值设定")]
        [DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute)]
        [Browsable(true)]
        public bool ShowImage
        {
            get { return m_ShowImage; }
            set { m_ShowImage = value; }
        }


        private string m_DropdownImage;
        [Description("标识下拉按钮的图片路径，默认为（dropdown.gif)")]
        [Category("相关初始值设定")]
        [DefaultValue("dropdown.gif")]
        [PersistenceMode(PersistenceMode.Attribute)]
        [Browsable(true)]
        public string DropdownImage
        {
            get { return m_DropdownImage; }
            set { m_DropdownImage = value; }
        }

        /// <summary>
        /// Returning the bare ID makes the rendered name attribute equal the ID, so the posted
        /// value arrives under that key with no naming-container prefix.
        /// </summary>
        public override string UniqueID
        {
            get
            {
                return this.ID;
            }
        }

        /// <summary>
        /// The base attribute rendering writes ClientID as the element id, and OutputInitJS selects
        /// '#' plus ClientID, so both must be the same plain ID.
        /// </summary>
        public override string ClientID
        {
            get
            {
                return this.ID;
            }
        }

         /// <summary>
         /// Makes WebControl render the control as an input element instead of the default span.
         /// </summary>
         protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Input;
            }
        }

        public string Text
        {
            get
            {
                // An unset entry reads as empty, so callers never receive null from a control that
                // has never been posted.
                object comboxText = this.ViewState["Text"];
                if (comboxText == null)
                    return string.Empty;
                else
                    return (string)comboxText;
            }
            set
            {
                this.ViewState["Text"] = value;
            }
        }

        /// <summary>
        /// Needs a server-side head (Page.Header). An empty path counts as found, which leaves the
        /// reference to the page itself. Because lookup is by ID, several instances on one page add
        /// one script tag, and the first instance's path is the one used.
        /// </summary>
        private void AppendJS(string jsID, string jsPath)
        {
            bool bFound = false;

            //如果使用默认值则认为已经添加引用，直接返回 
            if (!string.IsNullOrEmpty(jsPath))
            {
                foreach (Control control in this.Page.Header.Controls)
                {
                    if (string.Compare(control.ID, jsID) == 0)
                    {
                        bFound = true;
                        break;
                    }
                }
            }
            else
            {
                bFound = true;
            }

            if (!bFound)
            {
                // Header controls added here are rendered ahead of the body, so jQuery and the
                // plugin are defined before the startup script runs.
                HtmlGenericControl jsControl = new HtmlGenericControl();
                jsControl.ID = jsID;
                jsControl.TagName = "script";
                jsControl.Attributes.Add("type", "text/javascript");
                jsControl.Attributes.Add("language", "javascript");
                jsControl.Attributes.Add("src", jsPath);
                this.Page.Header.Controls.Add(jsControl);
            }
        }

        /// <summary>
        /// Follows the same rules as AppendJS, except that it emits a stylesheet link instead of a
        /// script tag.
        /// </summary>
        private void AppendCss(string cssID, string cssPath)
        {
            bool bFound = false;
            //如果css路径为空则认为已经添加引用，直接返回 
            if (!string.IsNullOrEmpty(cssPath))
            {
                foreach (Control control in this.Page.Header.Controls)
                {
                    if (string.Compare(control.ID, cssID) == 0)
                    {
                        bFound = true;
                        break;
                    }
                }
            }
            else
            {
                bFound = true;
            }
            if (!bFound)
            {
                HtmlLink cssControl = new HtmlLink();
                cssControl.ID = cssID;
                cssControl.Attributes.Add("type", "text/css");
                cssControl.Attributes.Add("rel", "stylesheet");
                cssControl.Attributes.Add("href", cssPath);
                this.Page.Header.Controls.Add(cssControl);
            }
        }

        /// <summary>
        /// Example: "china|japan" becomes 'china','japan'. Empty segments are kept, so "a||b"
        /// yields 'a','','b'. Encoding escapes quotes and backslashes so a value cannot end its
        /// single-quoted literal early.
        /// </summary>
        private string GetDropData()
        {
            if (string.IsNullOrEmpty(SelectDatas))
                return string.Empty;
            string[] datas = SelectDatas.Split(new char[] { '|' });
            List<string> datasList = new List<string>(datas);
            List<string> newDatas = datasList.ConvertAll<string>((str) => "'" + HttpUtility.JavaScriptStringEncode(str) + "'");
            return string.Join(",", newDatas.ToArray());
        }

        /// <summary>
        /// For ID "c1" with ShowImage true, this emits
        /// $('#c1').combobox(['a','b'],{showImage:true,imageUrl:'dropdown.gif'}) inside a jQuery
        /// ready handler.
        /// </summary>
        private string OutputInitJS()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("\r\n <script type=\"text/javascript\" language=\"javascript\">");
            //生成JS初始化语句
            sb.Append("\r\n $(function(){");
            // ToLower turns .NET "True"/"False" into JavaScript true/false.
            sb.Append("\r\n  $('#"+ClientID+"').combobox(["+ GetDropData() + "],{showImage:"+ShowImage.ToString().ToLower()+",imageUrl : '"+HttpUtility.JavaScriptStringEncode(DropdownImage)+"'});");
            sb.Append("\r\n });");
            sb.Append("\r\n </script> \r\n");
            return sb.ToString();
        }

        /// <summary>
        /// Header edits and script registration happen here because they must be in place before
        /// rendering starts.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            AppendJS("ComboxTextBoxJQuery", this.JQueryPath);
            AppendJS("ComboxTextBoxJPlugin", this.ComboxPluginPath);
            AppendCss("ComboxTextBoxCSS", this.CssPath);

            //增加下拉框JS的引用
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), this.ID+"ComboxTxtInitJS", OutputInitJS());

            base.OnPreRender(e);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // The base call writes id (from ClientID) and style attributes before the fixed ones
            // below.
            base.AddAttributesToRender(writer);
            //为控件添加属性
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "ComboxTextBoxClass");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, this.UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            // Rendering Text as the value puts the posted or ViewState text back in the box after
            // a postback.
            writer.AddAttribute(HtmlTextWriterAttribute.Value, this.Text);
        }


        #region 事件处理及相关实现
        public event EventHandler TextChanged;
        /// <summary>
        /// Raises TextChanged only when at least one handler is attached.
        /// </summary>
        private void OnTextChanged(object sender, EventArgs e)
        {
            if (null != TextChanged)
            {
                TextChanged(sender, e);
            }
        }

        #region IPostBackDataHandler
        public bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            // Yields null when the form has no field with this key.
            String postedText = postCollection[postDataKey];
            // Any difference, including a missing field, stores the posted value and returns true.
            // Storing null makes Text read as empty afterwards.
            if (!this.Text.Equals(postedText))
            {
                this.Text = postedText;
                return true;
            }
            else
                return false;
            
        }

        /// <summary>
        /// ASP.NET calls this only after LoadPostData returned true, so TextChanged fires once per
        /// postback in which the value changed.
        /// </summary>
        public void RaisePostDataChangedEvent()
        {
            this.OnTextChanged(this, EventArgs.Empty);
        }
        #endregion

        #endregion

    }
}
