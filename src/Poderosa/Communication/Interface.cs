/*
 * Callback contracts for the network layer: IDataReceiver gets received bytes, disconnection and
 * error text, and ISocketWithTimeoutClient gets the outcome of an asynchronous connect.
 */
using System;
using Poderosa.Toolkit;

using Poderosa.Terminal;

using System.Windows.Forms;
using System.Net.Sockets;

namespace Poderosa.Communication
{
    //受信データの引き渡し先を規定
    public interface IDataReceiver
    {
        /// <summary>
        /// The new bytes are buf[offset] through buf[offset + count - 1].
        /// </summary>
        void DataArrived(byte[] buf, int offset, int count); //受信データが渡される
        void DisconnectedFromServer();
        void ErrorOccurred(string msg);
    }


    //ソケットのタイムアウト処理等を行うために利用するプロトコルのクラスが実装すべきプロトコル
    public interface ISocketWithTimeoutClient
    {
        void SuccessfullyExit(Object result); //非同期接続に成功した場合
        void ConnectionFailed(string message); //非同期接続がエラーの場合
        void CancelTimer(); //タイマーをキャンセルした条件
        IWin32Window GetWindow(); //タイマーをAsyncで呼び出す場合のWindow(BeginInvokeのため)
    }

}
