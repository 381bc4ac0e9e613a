/*
 * Creates device clients and checks their connection state by sending a login.
 * CreateClientAndConnect builds an MDClient, executes a LoginCommand through it and marks it
 * connected only when the reply code is exactly "0". It stores the credentials on the client so
 * TestConnection can later repeat the same login to refresh IsConnected. The most recently
 * connected client is also kept in a static field.
 */
using System.Windows;
using System.Windows.Threading;
using BELLETO.Model.Common;

namespace BELLETO.Model.WELSANIX
{
    /// <summary>
    ///客户端实体工厂类
    /// </summary>
    public sealed class ClientFactory
    {
        /// <summary>
        /// Overwritten by every CreateClientAndConnect call, so it only ever holds the last client
        /// created that way.
        /// </summary>
        private static MDClient _retClient;

        /// <summary>
        /// 创建客户端实体并连接(默认端口80)
        /// </summary>
        /// <param name="address"></param>
        /// <param name="port"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="appDispatcher"></param>
        /// <returns></returns>
        public static MDClient CreateClientAndConnect(string address, int port, string username, string password, Dispatcher appDispatcher = null)
        {
            bool blRet = true;

            // With no dispatcher given, the WPF application's dispatcher is used when one exists;
            // otherwise null reaches MDClient, which falls back to the calling thread's
            // dispatcher.
            if (appDispatcher == null && Application.Current != null)
            {
                appDispatcher = Application.Current.Dispatcher;
            }

            var cmd = new LoginCommand(username, password);
            var mdClient = new MDClient(address, port, appDispatcher);
            var logRet = mdClient.Execute(cmd);

            if (logRet == null)
            {
                blRet = false;
            }
            else
            {
                // Only the exact string "0" counts as success; a null reply or any other code
                // leaves the client marked not connected.
                if (logRet.code == "0")
                {
                    blRet = true;
                }
                else blRet = false;
            }

            mdClient.IsConnected = blRet;
            // The credentials are kept even when login fails, so a later TestConnection can retry
            // with them.
            mdClient.UserName = username;
            mdClient.Password = password;
            _retClient = mdClient;
            return _retClient;
        }

        /// <summary>
        /// No login is sent, so IsConnected stays false and UserName and Password keep MDClient's
        /// defaults until set inside this assembly.
        /// </summary>
        public static MDClient CreateClientNotConnect(string address, int port, Dispatcher appDispatcher = null)
        {
            return new MDClient(address, port, appDispatcher);
        }

        /// <summary>
        /// 客户端实体的连接状态测试（通过登陆接口）
        /// </summary>
        /// <param name="client"></param>
        public static void TestConnection(MDClient client)
        {
            bool blRet = true;
            // Because MDClient.Execute rebuilds its cookie string after every LoginCommand, this
            // test also replaces the client's session cookies.
            var cmd = new LoginCommand(client.UserName, client.Password);
            var logRet = client.Execute(cmd);

            if (logRet == null)
            {
                blRet = false;
            }
            else
            {
                if (logRet.code == "0")
                    blRet = true;
                else blRet = false;
            }

            client.IsConnected = blRet;
        }

    }
}
