/*
 * Contracts for the terminal input path: an ICharDecoder turns incoming bytes into characters
 * under an EncodingProfile, and its Input receives the ITerminal to work on. The terminal takes
 * bytes or characters, processes them one at a time and reports through State whether an escape
 * sequence is still open. IModalTerminalTask takes input only while CanReceive allows it.
 */
using System.Text;
using System.Windows.Forms;

using Poderosa.ConnectionParam;
using Poderosa.Communication;
using Poderosa.Commands;
using Poderosa.Text;
using Poderosa.View;

namespace Poderosa.Terminal
{
    public enum TerminalMode //内部エスケープシーケンスの切替に使用
    {
        Normal, //通常モード
        Application, //アプリケーションモード
    }

    public enum ProcessCharResult {
        Processed, //処理された
        Unsupported, //サポートされていない制御文字
        Escaping, //内部シーケンス中
    }

    internal interface ICharDecoder
    {
        void Input(ITerminal terminal, byte[] data, int offset, int length);
        void Reset(EncodingProfile enc);

        EncodingProfile Encoding
        {
            get;
        }
    }

    public interface IModalTerminalTask
    {
        void Input(byte[] data, int offset, int count);

        /// <summary>
        /// 端末側からのinputが許可されてるか。false->受け取ってもらえない。
        /// </summary>
        bool CanReceive {
            get;
        }
    }

    public interface ITerminal
    {
        void Input(byte[] data, int offset, int length) ;

        void Input(char[] data, int offset, int length);
        void ProcessChar(char ch);

        ProcessCharResult State
        {
            get; //続きはあるか？
        }
        void Reset();
        void FullReset();

        void UnsupportedCharSetDetected(char code);
        void InvalidCharDetected(Encoding enc, byte[] data); //デコードに失敗した時

        /// <summary>
        /// Takes the modifier keys and the main key as separate values and returns the byte
        /// sequence for that key combination.
        /// </summary>
        byte[] SequenceKeyData(Keys modifier, Keys body);

        TerminalMode TerminalMode
        {
            get;
        }

        //データ受信を明示的に知らせる
        void SignalData();

        void DumpCurrentText();
    }
}
