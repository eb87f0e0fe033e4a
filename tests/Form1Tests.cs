/*
 * Drives a real Form1 against a live MySQL database, read through the "test_log" connection
 * string, and a local broker fed by the mosquitto_pub tool. Each test publishes to topic mqtt and
 * then waits for the result. Pump keeps the test thread handling window messages while it waits,
 * so the shown form can update. The database checks use a fresh connection per query, and a Guid
 * in each message keeps its COUNT from matching rows left by earlier runs.
 */
using LockYourMQTTSubPortYeah;
using MySql.Data.MySqlClient;
using System;
using System.Configuration;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives Form1 as Program.cs starts it, against the broker and database of App.config.
    /// </summary>
    public class Form1Tests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each Fact, so every test gets its own form,
        /// which Dispose closes.
        /// </summary>
        readonly Form1 form = new Form1();

        public void Dispose()
        {
            form.Close();
        }

        [Fact]
        public void Start_FillsGridFromTableNewestFirst()
        {
            // Two rows are inserted first so the table is never empty, and the expected count and
            // highest No are read only after that.
            Scalar("INSERT INTO mqtt (Record_Time, Message) VALUES ('2024/03/05 14:07:09', @msg), ('2024/03/05 14:07:10', @msg)", "start");
            long newest = Convert.ToInt64(Scalar("SELECT MAX(No) FROM mqtt", null));
            long count = Convert.ToInt64(Scalar("SELECT COUNT(*) FROM mqtt", null));

            form.Show();

            var grid = Grid();
            Assert.Equal(count, grid.Rows.Count - 1); // the last row is the grid's row for new entries
            Assert.Equal(newest, Convert.ToInt64(grid.Rows[0].Cells["No"].Value));
        }

        [Fact]
        public void Message_IsShownLoggedAndFirstInGrid()
        {
            form.Show();
            // Each '가' takes three bytes in UTF-8, so the payload is well over 127 bytes and its
            // MQTT remaining length needs more than one byte.
            string msg = "한국어 메시지, 127 바이트가 넘는 긴 메시지입니다. " + Guid.NewGuid() + " " + new string('가', 40);

            PublishAndWait(msg);

            Assert.Equal(msg, Find<TextBox>("txtSUBbox").Text);
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM mqtt WHERE Message = @msg", msg)));
            string time = (string)Scalar("SELECT Record_Time FROM mqtt WHERE Message = @msg", msg);
            // Record_Time comes back as text in yyyy/MM/dd HH:mm:ss form, the same form the
            // inserted rows use.
            Assert.Matches(@"^\d{4}/\d{2}/\d{2} \d{2}:\d{2}:\d{2}$", time);
        }

        [Fact]
        public void Close_StopsLogging()
        {
            form.Show();
            form.Close();
            string msg = "after close " + Guid.NewGuid();

            Publish(msg);
            // The condition never holds, so this only handles window messages for one second
            // before counting.
            Pump(() => false, 1000);

            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM mqtt WHERE Message = @msg", msg)));
        }

        [Fact]
        public void ConnectButton_ReconnectsAndLogsEachMessageOnce()
        {
            form.Show();
            // The click comes while the form is already connected, and the count below must still
            // be 1, so a second subscription or handler would fail the test.
            Find<Button>("button1").PerformClick();
            string msg = "connect " + Guid.NewGuid();

            PublishAndWait(msg);
            // The extra second gives any duplicate insert time to arrive before the count is
            // taken.
            Pump(() => false, 1000);

            Assert.Equal(msg, Find<TextBox>("txtSUBbox").Text);
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM mqtt WHERE Message = @msg", msg)));
        }

        T Find<T>(string name) where T : Control
        {
            // The search covers nested controls and takes the first match, throwing if no control
            // has that name.
            return (T)form.Controls.Find(name, true)[0];
        }

        DataGridView Grid()
        {
            return Find<DataGridView>("DataGridViewMqtt");
        }

        /// <summary>Publishes msg and waits until it is the grid's first row.</summary>
        void PublishAndWait(string msg)
        {
            Publish(msg);
            // Equals is called on msg, so a null cell, as in the grid's empty new-entry row,
            // compares false instead of throwing.
            Assert.True(Pump(() => msg.Equals(Grid().Rows[0].Cells["Message"].Value), 10000), "message not in the grid");
        }

        /// <summary>
        /// The condition is checked before the timeout, so one that already holds returns true at
        /// once, and false comes back only after more than the given milliseconds.
        /// </summary>
        static bool Pump(Func<bool> done, int milliseconds)
        {
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                {
                    return false;
                }
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        static void Publish(string msg)
        {
            // WaitForExit makes sure the message has been sent before the caller starts waiting,
            // and exit code 0 confirms mosquitto_pub succeeded.
            var publish = Process.Start(new ProcessStartInfo("mosquitto_pub", "-h 127.0.0.1 -t mqtt -m \"" + msg + "\"") { UseShellExecute = false });
            publish.WaitForExit();
            Assert.Equal(0, publish.ExitCode);
        }

        static object Scalar(string sql, string msg)
        {
            using (var connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["test_log"].ConnectionString))
            {
                connection.Open();
                var command = new MySqlCommand(sql, connection);
                command.Parameters.AddWithValue("@msg", msg);
                // ExecuteScalar gives the first column of the first row as object, which callers
                // convert for COUNT and MAX.
                return command.ExecuteScalar();
            }
        }
    }
}
