/*
 * Runs a TCP listener that accepts clients, reads length-prefixed UTF-8 JSON package messages, and
 * turns each one into a WeightData handed to a callback on a new thread. Start stores the callback
 * and calls StartService, which binds, listens and starts a listener thread. Each accepted socket
 * gets a greeting, joins the shared socket list and is read by its own Receive thread. All state
 * is static, so every instance shares one listener, socket list and status flag. Stop tears
 * everything down, and Send replies to the first connected client.
 */
using Common;
using Common.Model;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace GalviLor
{
    [Export(typeof(ScanWeight))]
    public class GalviLor_Impl : ScanWeight
    {
        private static NLog.Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Created by StartService and closed and set to null by Stop.
        /// </summary>
        private static Socket _serverSocket;
        private static Thread _listenThread;

        /// <summary>
        /// The listener thread adds each client's receive thread here, and Stop aborts any that are
        /// still alive.
        /// </summary>
        private static List<Thread> _receiveThreadList = new List<Thread>();

        /// <summary>
        /// Adding, removing and clearing lock the list itself. Send writes to index 0, the oldest
        /// socket still connected.
        /// </summary>
        private static List<Socket> _socketList = new List<Socket>();

        /// <summary>
        /// True once StartService has succeeded and until Stop runs. While true, another
        /// StartService returns false.
        /// </summary>
        public static bool _status { get; set; }

        /// <summary>
        /// The IP and Port setters change these shared values, which only take effect at the next
        /// StartService.
        /// </summary>
        private static string _ip = "127.0.0.1";
        private static int _port = 1078;


        public string IP
        {
            get
            {
                return _ip;
            }
            set
            {
                _ip = value;
            }
        }

        public int Port
        {
            get
            {
                return _port;
            }
            set
            {
                _port = value;
            }
        }

        /// <summary>
        /// Start replaces this static callback, so the latest Start wins. Each call runs on a fresh
        /// thread, not the UI thread.
        /// </summary>
        public static Action<WeightData> DataReceived { get; set; }

        public static Action<bool> StatusChangeEvent { get; set; }
        public void Start(Action<WeightData> dataReceived)
        {
            DataReceived = dataReceived;
            StartService();
        }

        public bool StartService()
        {
            if (_status)
            {
                return false;
            }

            // This parse sits outside the try, so a malformed _ip throws to the caller without
            // running Stop.
            IPAddress ip = IPAddress.Parse(_ip);
            _serverSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                _serverSocket.Bind(new IPEndPoint(ip, _port));   // 绑定IP地址：端口  
                _serverSocket.Listen(10);    // 设定最多10个排队建立连接的请求  

                // Accept blocks. When Stop closes _serverSocket, Accept throws and the catch
                // breaks the loop, which ends this thread.
                _listenThread = new Thread(() =>
                 {
                     while (true)
                     {
                         try
                         {
                             Socket clientSocket = _serverSocket.Accept();
                             byte[] messageArry = Encoding.UTF8.GetBytes("服务端发送信息");
                             byte[] GetArrayLength = BitConverter.GetBytes(messageArry.Length);
                             // The greeting body goes out before its four-byte length, the same
                             // order Send uses.
                             clientSocket.Send(messageArry);
                             clientSocket.Send(GetArrayLength);
                             lock (_socketList) _socketList.Add(clientSocket);
                             //在这个线程中接收客户端的数据  
                             Thread thread = new Thread(() => Receive(clientSocket));
                             thread.Start();

                             _receiveThreadList.Add(thread);
                         }
                         catch (Exception ex)
                         {
                             string msg = ex.Message;
                             break;
                         }
                     }
                 });

                _listenThread.Start();



                _status = true;

                StatusChangeEvent?.Invoke(true);


                _logger.Debug($"监听服务已经启动,ip:{_ip} port:{_port}");

                return true;
            }
            catch (Exception ex)
            {
                _logger.Debug("监听异常:" + ex.Message);

                // Stop resets any half-built state and raises StatusChangeEvent(false) before
                // false is returned.
                Stop();
                return false;
            }
        }

        /// <summary>
        /// Each frame is a four-byte length header followed by that many body bytes. A zero-byte
        /// read means the peer closed, so the socket is closed and the method returns.
        /// </summary>
        private void Receive(Socket socket)
        {
            _logger.Debug("开始接收数据");

            try
            {
                while (true)
                {

                    //开始接收数据  
                    byte[] recvBytes = new byte[4];

                    int headerRead = 0;
                    // TCP may deliver the header in pieces, so reads continue at the offset until
                    // all four bytes are in.
                    while (headerRead < recvBytes.Length)
                    {
                        int n = socket.Receive(recvBytes, headerRead, recvBytes.Length - headerRead, SocketFlags.None);
                        if (n == 0)
                        {
                            socket.Close();
                            return;
                        }
                        headerRead += n;
                    }

                    // 转换为整数
                    int msgLength = BitConverter.ToInt32(recvBytes, 0);

                    // BitConverter uses this machine's byte order, so on a little-endian host the
                    // header bytes 10 00 00 00 give 16.
                    _logger.Debug("数据长度:" + msgLength.ToString());

                    MemoryStream ms = new MemoryStream();

                    // Each pass reads up to the bytes still owed. With a length of 100 and a first
                    // read of 60, the next pass asks for 40. A zero or negative length skips the
                    // loop and yields an empty message.
                    while (msgLength > 0)
                    {
                        var bufferBytes = new byte[msgLength];

                        var count = socket.Receive(bufferBytes);

                        if (count == 0)
                        {
                            socket.Close();
                            return;
                        }

                        ms.Write(bufferBytes, 0, count);
                        msgLength -= count;
                    }

                    byte[] bytes = ms.ToArray();
                    string message = Encoding.UTF8.GetString(bytes, 0, bytes.Length);

                    // Without a callback the body is still read and dropped, which keeps the
                    // stream aligned on frame boundaries.
                    if (DataReceived != null)
                    {


                        try
                        {


                            // A missing numeric field becomes null, and Convert.ToDecimal(null)
                            // gives 0. A missing packageNo or ImageFile throws in ToString and
                            // lands in the catch below.
                            var packageInfo = Newtonsoft.Json.Linq.JObject.Parse(message);


                            // Math.Ceiling rounds every dimension and the weight up, so 12.1
                            // becomes 13.
                            var weightData = new WeightData()
                            {
                                Height = Math.Ceiling(Convert.ToDecimal(packageInfo["packageHeight"])),
                                Width = Math.Ceiling(Convert.ToDecimal(packageInfo["packageWidth"])),
                                Length = Math.Ceiling(Convert.ToDecimal(packageInfo["packageLength"])),

                                Barcode = packageInfo["packageNo"].ToString(),
                                Image = packageInfo["ImageFile"].ToString(),
                                Weight= Math.Ceiling(Convert.ToDecimal(packageInfo["packageWeight"])),
                            };

                            // The callback runs on its own thread so this loop can go on reading
                            // the next frame.
                            new Thread(() => DataReceived(weightData)).Start();

                        }
                        catch (Exception ex)
                        {
                            _logger.Info("接收数据报错:" + ex.Message);
                            // MessageBox.Show blocks this receive thread until the box is
                            // dismissed. After that the loop resumes.
                            MessageBox.Show("接收数据报错,请联系技术人员处理");
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                // Any socket error, including one caused by Stop closing the socket, ends the read
                // loop here.
                string message = ex.Message;
                _logger.Debug("异常信息：" + ex.Message);

                try
                {
                    // Close the current Socket object
                    socket.Close();
                    _logger.Debug("关闭Socket 连接和释放所有关联资源。");
                }
                catch (Exception exSock)
                {
                }
            }
            finally
            {
                // This runs on every exit path, including the zero-byte returns, so departed
                // clients leave the list.
                lock (_socketList) _socketList.Remove(socket);
            }


        }

        /// <summary>
        /// Closing the listener first makes a blocked Accept throw, and Abort only runs if the
        /// thread is still alive.
        /// </summary>
        public void Stop()
        {
            try
            {
                try
                {
                    if (_serverSocket != null)
                    {
                        _serverSocket.Close();
                        _serverSocket.Dispose();
                        _logger.Debug("释放Socket 类的当前实例所使用的所有资源。");
                    }

                }
                catch (Exception ex)
                {

                }


            }
            finally
            {
                _serverSocket = null;

            }

            try
            {
                try
                {
                    if (_listenThread != null && _listenThread.IsAlive)
                    {
                        _listenThread.Abort();

                        _logger.Debug("终止主监听线程线程");
                    }
                }
                catch (Exception sockEx)
                {

                }


            }
            finally
            {
                _listenThread = null;
            }

            // Closing client sockets makes blocked Receive calls throw, so those threads leave
            // through their catch and finally.
            foreach (var item in _socketList.ToArray())
            {
                try
                {
                    item.Close();
                }
                catch (Exception ex)
                {

                }
            }

            lock (_socketList) _socketList.Clear();


            foreach (var item in _receiveThreadList)
            {
                try
                {
                    if (item.IsAlive)
                    {
                        item.Abort();
                        _logger.Debug("所有双方通信线程");
                    }
                }
                catch (Exception ex)
                {

                }
            }

            _receiveThreadList.Clear();

            // With the flag cleared, StartService can bind again.
            _status = false;

            StatusChangeEvent?.Invoke(false);

        }

        /// <summary>
        /// Sends the UTF-8 bytes and then their four-byte length to the first socket in the list.
        /// With no clients it does nothing. Errors are logged, not thrown.
        /// </summary>
        public void Send(string isSuccess)
        {
            try
            {
                if (_socketList.Count > 0)
                {
                    _logger.Debug("发送信息给客户端" + isSuccess);

                    var sendBytes = Encoding.UTF8.GetBytes(isSuccess);

                    var sendLength = BitConverter.GetBytes(sendBytes.Length);

                    _socketList[0].Send(sendBytes);

                    _socketList[0].Send(sendLength);
                }


            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                _logger.Debug("发送给客户端信息失败：" + msg);
            }

        }

        public string Name => "torvitec_体积";

        public void Sorting(SortingParameter parameter)
        {
            // Sorting is not supported by this implementation, so it always throws.
            throw new NotSupportedException();
        }
    }
}
