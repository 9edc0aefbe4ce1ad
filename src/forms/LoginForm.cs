/*
 * Runs a login dialog backed by LoginConfig.xml beside the executable. Loading fills the token
 * endpoint address and the account from that file. A login posts the credentials to that address,
 * parses the JSON reply and writes the returned tokens back to the file. On success the form
 * hides, shows LoginProgress and starts a worker thread that posts the saved tokens to a second
 * address, then hands the raw reply to PaperInfoForm through static fields. The UI thread polls
 * the shared progressBarRet flag until the worker ends or the try limit is reached, then closes
 * the form on success or shows it again.
 */
using TorneBex.DJTool.code.util;
using log4net;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace TorneBex.DJTool.forms
{
    public class LoginForm : Form
    {
        /// <summary>
        /// Created on the UI thread for each successful login and then used by the worker thread in
        /// DownloadUserInfo, so it must be assigned before that thread starts.
        /// </summary>
        private LoginProgress m_loginProg = null;

        //声明一个静态的Log类，后续直接进行调用
        ILog log = LogManager.GetLogger("Daily.Logging"); //定义日志类型
        private IContainer components;
        /// <summary>
        /// Written by the worker thread and read by the UI-thread wait loop. It stays false unless
        /// LoginJsonUserSetting returns true, and its value decides whether the form closes or
        /// reappears.
        /// </summary>
        private bool progressBarRet = false;

        /// <summary>
        /// Poll counter for the wait loop; it is reset to 0 before each wait and compared against
        /// tryMax, with sleep milliseconds between tries.
        /// </summary>
        private int loop = 0;
        private int tryMax = 300;
        private int sleep = 100;
        /// <summary>
        /// Token endpoint address read in LoginForm_Load. buttonLogin_Click posts the credentials
        /// to it and also writes it back to the config file.
        /// </summary>
        private string m_strAddr = null;

        private Button buttonCancel;
        private Button buttonLogin;
        private TextBox textBoxPassword;
        private TextBox textBoxAccount;
        private Label labelpassword;
        private Label labelaccount;
        private PictureBox pictureBox1;

        public LoginForm()
        {
            loop = 0;
            sleep = 100;
            tryMax = 300;
            progressBarRet = false;
            InitializeComponent();
        }
        private void buttonLogin_Click(object sender, EventArgs e)
        {
            // Only blank input is rejected here, after trimming; the password itself is sent
            // untrimmed below.
            if (textBoxAccount.Text.Trim() == "" || textBoxPassword.Text.Trim() == "")
            {
                MessageBox.Show("账号或密码不能为空，请重新输入");
                // The login button carries DialogResult.Abort, which WinForms gives the form when
                // the button is clicked; resetting it to None keeps a modal dialog open so the
                // user can retry.
                this.DialogResult = DialogResult.None;
                return;
            }


            // A missing file or node lands in the catch below, which shows a message but does not
            // return, so authentication still runs.
            try
            {
                //将用户填写的账户信息，写入xml文件中
                XmlDocument xmlConfig = new XmlDocument();
                xmlConfig.Load(Application.StartupPath + "/LoginConfig.xml");
                XmlNode xmlNodeAddr = xmlConfig.SelectSingleNode("//address");
                XmlNode xmlNodeAccount = xmlConfig.SelectSingleNode("//account");
                XmlNode xmlNodePwd = xmlConfig.SelectSingleNode("//password");
                XmlNode xmlNodeToken = xmlConfig.SelectSingleNode("//token");
                XmlNode xmlNodeLogDefault = xmlConfig.SelectSingleNode("//isLoginDefault");
                xmlNodeAddr.InnerText = m_strAddr;
                xmlNodeAccount.InnerText = textBoxAccount.Text.Trim();
                // Because the stored password is cleared, LoginForm_Load later fills the password
                // box with an empty value.
                xmlNodePwd.InnerText = "";//"去掉密码的明文显示";
                xmlNodeLogDefault.InnerText = "false";
                xmlConfig.Save(Application.StartupPath + "/LoginConfig.xml");


            }
            catch (Exception ex)
            {
                String strErr = ex.Message;
                //监督登录过程，记录日志
                log.Error("-------------------------------用户登录，加载配置文件-------------------------------");
                log.Error("方法名：buttonLogin_Click，时间：" + DateTime.Now.ToString());
                log.Error(strErr);

                MessageBox.Show("配置文件出错.请重新安装程序修复", "提示");
            }

            //开始进行身份验证
            try
            {
                HttpHelper helper = new HttpHelper();
                // These form fields follow the OAuth 2.0 resource owner password grant;
                // LoginjJsonResult expects the reply as JSON matching LoginInfo.
                NameValueCollection nameValues = new NameValueCollection();
                nameValues.Add("client_id", "100006");
                nameValues.Add("username", textBoxAccount.Text.Trim());
                nameValues.Add("password", textBoxPassword.Text); //不能够去掉密码文字中的空格，不然影响登录
                nameValues.Add("grant_type", "password");       //必须填写。请求
                string loginrequest = helper.postHttpRequest(m_strAddr, nameValues);
                // A false result has already shown the server's message, so the method simply ends
                // and the form stays visible.
                if (LoginjJsonResult(loginrequest))
                {
                    //关闭登录表格
                    this.Hide();
                   
                    // The progress window must exist before the worker starts, because
                    // DownloadUserInfo calls SetProgreBarValue on it.
                    this.m_loginProg = new LoginProgress(this);
                    this.m_loginProg.Show();

                    //开始身份验证成功后，进行数据查询(post请求)
                    Thread getUserSeting = new Thread(this.DownloadUserInfo);
                    getUserSeting.Start();
                    loop = 0;
                    // Blocks the UI thread, polling every 100 ms until the worker reports success or
                    // ends, or 300 tries pass, which is about 30 seconds at most.
                    while (!this.progressBarRet && getUserSeting.IsAlive)
                    {
                        System.Threading.Thread.Sleep(sleep);
                        ++loop;
                        if (loop == tryMax) break;
                    }

                    // The UI thread closes the progress window here whether the worker succeeded,
                    // failed or is still running after the try limit.
                    this.m_loginProg.Close();
                    // Success closes the login form; on failure or timeout the form is shown again
                    // for a retry, and any tokens already written stay in the config file.
                    if (this.progressBarRet)
                    {
                        this.Close();
                    }
                    else
                    {
                        this.Show();
                    }
                }

            }
            catch (Exception ex)
            {
                String strErr = ex.Message;
                //监督登录过程，记录日志
                log.Error("-------------------------------用户登录，身份验证-------------------------------");
                log.Error("方法名：buttonLogin_Click，时间：" + DateTime.Now.ToString());
                log.Error(strErr);

                // Any exception from the HTTP call, the JSON parsing or the token saving ends here
                // and shows the raw exception message.
                MessageBox.Show(ex.Message, "错误");
            }




        }

        /// <summary>
        /// Handles an XML-formatted login reply. A Status of fail shows the ErrorMessage text; any
        /// other status copies the reply's token element into the config file and closes the form.
        /// </summary>
        private void LoginXmlResult(string loginrequest)
        {
            XmlDocument result = new XmlDocument();
            result.LoadXml(loginrequest.Trim());
            XmlNode xn = result.SelectSingleNode("//Status");
            if (xn.InnerText.Equals("fail"))
            {
                XmlNode xnode = result.SelectSingleNode("//ErrorMessage");
                MessageBox.Show(xnode.InnerText, "提示");
                return;
            }
            else
            {
                //成功请求，授权口令写入本地配置文件
                XmlDocument xmlConfig = new XmlDocument();
                xmlConfig.Load(Application.StartupPath + "/LoginConfig.xml");
                XmlNode xmlNodetoken = xmlConfig.SelectSingleNode("//token");
                xmlNodetoken.InnerText = result.SelectSingleNode("//token").InnerText;
                xmlConfig.Save(Application.StartupPath + "/LoginConfig.xml");

                //请求成功时，收回登录界面
                Close();
            }
        }
        /// <summary>
        /// Parses the reply into LoginInfo with DataContractJsonSerializer and treats any non-empty
        /// errcode as failure. On success it publishes the credentials to UploadSuccess and saves
        /// the four token fields into LoginConfig.xml, where LoginJsonUserSetting reads them back.
        /// Example: a reply with errcode and msg set shows msg and returns false; a reply without
        /// errcode returns true.
        /// </summary>
        private bool LoginjJsonResult(string loginrequest)
        {
            using (var ms = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(loginrequest)))
            {
                DataContractJsonSerializer dcjs = new DataContractJsonSerializer(typeof(LoginInfo));
                LoginInfo loginfo = (LoginInfo)dcjs.ReadObject(ms);
                if (!String.IsNullOrEmpty(loginfo.errcode))
                {
                    //登录失败,弹出错误

                    MessageBox.Show(loginfo.msg, "提示");
                    // Same reason as the blank-input check: this cancels the login button's Abort
                    // result.
                    this.DialogResult = DialogResult.None;
                    return false;
                }

                //登录成功，全局保存账户密码

                UploadSuccess.UserName = textBoxAccount.Text.Trim();
                UploadSuccess.UserPwd = textBoxPassword.Text; //成功登录后，全局保存账户密码


                //成功请求，授权口令写入本地配置文件
                XmlDocument xmlConfig = new XmlDocument();
                xmlConfig.Load(Application.StartupPath + "/LoginConfig.xml");
                XmlNode node_access_token = xmlConfig.SelectSingleNode("//access_token");
                XmlNode node_refresh_token = xmlConfig.SelectSingleNode("//refresh_token");
                XmlNode node_token_type = xmlConfig.SelectSingleNode("//token_type");
                XmlNode node_openid = xmlConfig.SelectSingleNode("//openid");
                node_access_token.InnerText = loginfo.access_token;
                node_refresh_token.InnerText = loginfo.refresh_token;
                node_token_type.InnerText = loginfo.token_type;
                node_openid.InnerText = loginfo.openid;
                xmlConfig.Save(Application.StartupPath + "/LoginConfig.xml");

                return true; //成功请求，返回true
            }
        }

        /// <summary>
        /// Thread entry started by buttonLogin_Click. It stores the result in progressBarRet before
        /// touching the progress bar, and because it runs off the UI thread, the SetProgreBarValue
        /// call depends on cross-thread checks being turned off in LoginProgress_Load.
        /// </summary>
        public void DownloadUserInfo()
        {
            //需要耗费时间的工作最好放在后台线程做
            this.progressBarRet = LoginJsonUserSetting();

            this.m_loginProg.SetProgreBarValue();
        }

        /// <summary>
        /// Reads back the tokens saved by LoginjJsonResult and posts them, with the saved account
        /// as userid, to the paper_clip address. It returns true only when that reply is non-empty;
        /// empty access or refresh tokens return false without sending any request.
        /// </summary>
        private bool LoginJsonUserSetting()
        {
            XmlDocument xmlConfig = new XmlDocument();
            string postPaperResult = string.Empty;
            try
            {
                xmlConfig.Load(Application.StartupPath + "/LoginConfig.xml");
                XmlNode node_access_token = xmlConfig.SelectSingleNode("//access_token");
                XmlNode node_refresh_token = xmlConfig.SelectSingleNode("//refresh_token");
                if (String.IsNullOrEmpty(node_access_token.InnerText) || String.IsNullOrEmpty(node_refresh_token.InnerText)) return false;//添加容错验证机制
                XmlNode xmlNodeAddr = xmlConfig.SelectSingleNode("//address");
                XmlNode xmlNodeAccount = xmlConfig.SelectSingleNode("//account");
                XmlNode xmlNodePwd = xmlConfig.SelectSingleNode("//password");
                XmlNode node_token_type = xmlConfig.SelectSingleNode("//token_type");
                XmlNode node_openid = xmlConfig.SelectSingleNode("//openid");
                XmlNode node_postpaper = xmlConfig.SelectSingleNode("//postpaper");
                XmlNode node_postpaper_addr = xmlConfig.SelectSingleNode("//paper_clip");

                HttpHelper helper_paper = new HttpHelper();
                NameValueCollection nameValues_paper = new NameValueCollection();

                nameValues_paper.Add("access_token", node_access_token.InnerText);
                nameValues_paper.Add("refresh_token", node_refresh_token.InnerText);
                nameValues_paper.Add("token_type", node_token_type.InnerText);
                nameValues_paper.Add("openid", node_openid.InnerText); //必须填写。请求
                nameValues_paper.Add("userid", xmlNodeAccount.InnerText);
                nameValues_paper.Add("client_id", "100006");
                nameValues_paper.Add("clientip", "127.0.0.1");
                nameValues_paper.Add("oauth_version", "2.a");
                nameValues_paper.Add("pagesize", "100");
                // This address comes from the config file's paper_clip element, not from
                // m_strAddr.
                postPaperResult = helper_paper.postHttpRequest(node_postpaper_addr.InnerText, nameValues_paper);

                // On an empty response the shared field is not written, and the UI-thread wait ends
                // with the worker.
                if (String.IsNullOrEmpty(postPaperResult))
                {

                    return false;
                }
                // PaperInfoForm reads the paper list from this field; the wait loop in
                // buttonLogin_Click ends once this method has returned true.
                PaperInfoForm.static_postpaperrequest = postPaperResult; //write static
                PaperInfoForm.static_userid = xmlNodeAccount.InnerText;
                //写入用户名
                return true;//成功执行，返回true
            }
            catch (Exception ex)
            {
                String strErr = ex.Message;
                //监督登录过程，记录日志
                log.Error("-------------------------------试卷上传-------------------------------");
                log.Error("方法名：LoginJsonUserSetting，时间：" + DateTime.Now.ToString());
                log.Error(strErr);
                // When reached through DownloadUserInfo, this message box is raised on the worker
                // thread while the UI thread waits in its polling loop.
                MessageBox.Show("可能由于网络原因，试卷上传失败，请稍后再重新上传!", "提示");
                return false;//异常，返回false
            }
        }

        /// <summary>
        /// Runs once when the form loads; m_strAddr is set only if this read succeeds, and
        /// buttonLogin_Click posts to that address.
        /// </summary>
        private void LoginForm_Load(object sender, EventArgs e)
        {
            //XMLConfig获取默认登录号登录信息
            try
            {
                XmlDocument xmlConfig = new XmlDocument();
                xmlConfig.Load(Application.StartupPath + "/LoginConfig.xml");
                XmlNode xmlNodeAddr = xmlConfig.SelectSingleNode("//address");
                XmlNode xmlNodeAccount = xmlConfig.SelectSingleNode("//account");
                XmlNode xmlNodePwd = xmlConfig.SelectSingleNode("//password");
                XmlNode xmlNodeLogDefault = xmlConfig.SelectSingleNode("//isLoginDefault");

                m_strAddr = xmlNodeAddr.InnerText.Trim();
                textBoxAccount.Text = xmlNodeAccount.InnerText.Trim();
                // After a login through this form the saved password is empty, so this box then
                // starts empty.
                textBoxPassword.Text = xmlNodePwd.InnerText.Trim();


            }
            catch (Exception ex)
            {
                String strErr = ex.Message;
                //监督登录过程，记录日志
                log.Error("-------------------------------登录访问配置文件-------------------------------");
                log.Error("方法名：LoginForm_Load，时间：" + DateTime.Now.ToString());
                log.Error(strErr);

                MessageBox.Show("配置文件出错请重新安装程序修复", "提示");
            }
        }

        /// <summary>
        /// Disposing the form closes it; because the form's CancelButton points at this button,
        /// pressing Esc also runs this handler.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Dispose();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Designer layout. AcceptButton makes Enter run buttonLogin_Click, and the password box
        /// masks input with the system password character.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.textBoxAccount = new System.Windows.Forms.TextBox();
            this.labelpassword = new System.Windows.Forms.Label();
            this.labelaccount = new System.Windows.Forms.Label();
            this.buttonLogin = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Location = new System.Drawing.Point(153, 154);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.Size = new System.Drawing.Size(124, 21);
            this.textBoxPassword.TabIndex = 2;
            this.textBoxPassword.UseSystemPasswordChar = true;
            // 
            // textBoxAccount
            // 
            this.textBoxAccount.Location = new System.Drawing.Point(153, 111);
            this.textBoxAccount.Name = "textBoxAccount";
            this.textBoxAccount.Size = new System.Drawing.Size(124, 21);
            this.textBoxAccount.TabIndex = 1;
            // 
            // labelpassword
            // 
            this.labelpassword.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelpassword.Location = new System.Drawing.Point(71, 154);
            this.labelpassword.Name = "labelpassword";
            this.labelpassword.Size = new System.Drawing.Size(100, 24);
            this.labelpassword.TabIndex = 10;
            this.labelpassword.Text = "密码:";
            // 
            // labelaccount
            // 
            this.labelaccount.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelaccount.Location = new System.Drawing.Point(71, 114);
            this.labelaccount.Name = "labelaccount";
            this.labelaccount.Size = new System.Drawing.Size(100, 23);
            this.labelaccount.TabIndex = 8;
            this.labelaccount.Text = "账号:";
            // 
            // buttonLogin
            // 
            this.buttonLogin.DialogResult = System.Windows.Forms.DialogResult.Abort;
            this.buttonLogin.Image = global::TorneBex.DJTool.Properties.Resources.longbt;
            this.buttonLogin.Location = new System.Drawing.Point(84, 197);
            this.buttonLogin.Name = "buttonLogin";
            this.buttonLogin.Size = new System.Drawing.Size(61, 29);
            this.buttonLogin.TabIndex = 3;
            this.buttonLogin.UseVisualStyleBackColor = true;
            this.buttonLogin.Click += new System.EventHandler(this.buttonLogin_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Image = global::TorneBex.DJTool.Properties.Resources.logincancel;
            this.buttonCancel.Location = new System.Drawing.Point(173, 197);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(58, 29);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackgroundImage = global::TorneBex.DJTool.Properties.Resources.loginbk3;
            this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pictureBox1.Location = new System.Drawing.Point(-1, 0);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(2);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(346, 89);
            this.pictureBox1.TabIndex = 17;
            this.pictureBox1.TabStop = false;
            // 
            // LoginForm
            // 
            this.AcceptButton = this.buttonLogin;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(342, 249);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonLogin);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.textBoxAccount);
            this.Controls.Add(this.labelpassword);
            this.Controls.Add(this.labelaccount);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoginForm";
            this.ShowInTaskbar = false;
            this.Text = "用户登录";
            this.Load += new System.EventHandler(this.LoginForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
