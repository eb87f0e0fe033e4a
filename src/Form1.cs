/*
 * Shows messages received on the MQTT topic "mqtt", logs each one to a MySQL table and refreshes a
 * grid from that table. On load, the form opens one shared MySqlConnection, fills the grid, then
 * connects and subscribes; the CONNECT button reconnects with a fresh client. Messages arrive on
 * the MQTT library's thread, so SetText and UpdateDataGridView move the work onto the UI thread
 * before writing the textbox, inserting the row and reloading the grid. On close, the form
 * disconnects the client if it is connected and closes the connection.
 */
using MySql.Data.MySqlClient;
using System;
using System.Configuration;
using System.Data;
using System.Text;
using System.Windows.Forms;
using uPLibrary.Networking.M2Mqtt;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace LockYourMQTTSubPortYeah
{
    public partial class Form1 : Form
    {
        MqttClient client;
        /// <summary>
        /// Built from the "test_log" connection string when the form is constructed, and shared by
        /// Insert and SelectMySQL, which both need it already open.
        /// </summary>
        MySqlConnection connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["test_log"].ConnectionString);
        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            connection.Open();
            // Controls.Find searches child controls recursively and [0] takes the first match.
            SelectMySQL(connection, (DataGridView)Controls.Find("DataGridViewMqtt", true)[0]);
            connecttomqtt();
        }

        void client_MqttMsgPublishReceived(object sender, MqttMsgPublishEventArgs e)
        {
            // The payload bytes are decoded as UTF-8, and only this text, not the topic, is stored
            // by Insert.
            var msg = Encoding.UTF8.GetString(e.Message);
            SetText(msg);
            UpdateDataGridView(e.Topic, msg);
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {

            // The connection is closed in both branches, and Disconnect is called only when the
            // client is connected.
            if (!client.IsConnected)
            {
                connection.Close();
            }
            else
            {
                client.Disconnect();
                connection.Close();
            }

        }

        #region Button 구독
        private void btnSubscribe_Click(object sender, EventArgs e)
        {


            connecttomqtt();

        }
        #endregion

        private void Insert(string msg)
        {
            // The "/" in this format is the culture's date separator, so the stored text can
            // differ between machines.
            String time = String.Format("{0:yyyy/MM/dd HH:mm:ss}", System.DateTime.Now);
            String query = "INSERT INTO `test_log`.`mqtt`(`Record_Time`,`Message`)VALUES(@time, @msg); ";

            MySqlCommand cmd = new MySqlCommand(query, connection);
            cmd.Parameters.AddWithValue("@time", time);
            cmd.Parameters.AddWithValue("@msg", msg);
            cmd.ExecuteNonQuery();
        }

        private void SetText(string text)
        {
            // Invoke blocks the MQTT thread until the UI thread reruns this method, where
            // InvokeRequired is false and the textbox is set.
            if (this.InvokeRequired == true)
            {
                SubTextCallback d = new SubTextCallback(SetText);
                this.Invoke(d, new object[] { text });
            }
            else
            {
                txtSUBbox.Text = text;
            }
        }


        private void UpdateDataGridView(string topic, string msg)
        {
            if (this.InvokeRequired == true)
            {
                DataGridViewCallback d = new DataGridViewCallback(UpdateDataGridView);
                this.Invoke(d, new object[] { topic, msg });
            }
            else
            {
                // The insert must run before the select so that the reloaded grid includes the new
                // row.
                Insert(msg);
                SelectMySQL(connection, (DataGridView)Controls.Find("DataGridViewMqtt", true)[0]);
            }

        }

        private void SelectMySQL(MySqlConnection connection, DataGridView DataGridViewMqtt)
        {
            string sql = "SELECT * FROM mqtt ORDER BY No DESC;"; //DB 테이블 명

            DataTable dt = new DataTable();
            MySqlDataAdapter da = new MySqlDataAdapter(sql, connection);

            // Each refresh reloads every row of the table, sorted by No in descending order.
            da.Fill(dt);

            DataGridViewMqtt.DataSource = dt;
            DataGridViewMqtt.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        }

        #region MQTT 연결 관련 메소드

        private void connecttomqtt()
        {

            string user = "<mqtt-user>";
            string passcode = "<mqtt-password>";
            string server = ConfigurationManager.AppSettings["MqttBroker"];

            // Each call builds a new client and handler; the old client is disconnected first.
            if (client != null && client.IsConnected)
            {
                // The old client is disconnected before the field is overwritten, so it does not
                // stay connected unreferenced.
                client.Disconnect();
            }
            client = new MqttClient(server); //Server ip
                                             // register a callback-function (we have to implement, see below) which is called by the library when a message was received
            client.MqttMsgPublishReceived += client_MqttMsgPublishReceived;

            // Generate a random Text for the client id
            string clientId = "client_" + Guid.NewGuid().ToString();

            client.Connect(clientId, user, passcode);

            // QoS 0 gives at-most-once delivery for the single topic "mqtt".
            client.Subscribe(new string[] { "mqtt" }, new byte[] { 0 });

        }
        #endregion

        private delegate void SubTextCallback(string text);
        private delegate void DataGridViewCallback(string topic, string msg);
    }

}
