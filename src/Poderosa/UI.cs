/*
 * Result codes, selection modes and the contract between a terminal pane and the window that hosts
 * it. A pane binds to a connection through Attach, releases it through Detach and exposes its
 * selection modes. The container is told when a tag's information changes or the tag goes away,
 * and takes a three-way SelectionStatus.
 */
using System.Windows.Forms;

using Poderosa.Config;
using Poderosa.Terminal;
using Poderosa.Connection;

namespace Poderosa
{
    //CommandResultの定義
    public enum CommandResult
    {
        Success, Failed, Denied, Cancelled, Ignored,
        NOP
    }

    internal interface IInternalTerminalPane
    {
        void DataArrived();
        bool FakeVisible
        {
            get;
            set;
        }
    }

    public enum SelectionStatus
    {
        None, Free, Auto
    }

    public interface IPoderosaTerminalPane 
    { //ターミナルを含んだペイン。自己完結した部品

        void ApplyOptions(CommonOptions opt);
        Control AsControl();

        void Attach(ConnectionTag tag);
        void Detach();

        void ToggleFreeSelectionMode();
        void ToggleAutoSelectionMode();

        void ApplyRenderProfile(RenderProfile prof);

        bool InFreeSelectionMode { get; }
        bool InAutoSelectionMode { get; }
        void ExitTextSelection();

        Communication.TerminalConnection Connection
        {
            get;
        }

    }

    /// <summary>
    /// Extends IWin32Window, so any container can serve as the owner window of a dialog.
    /// </summary>
    public interface IPoderosaContainer : IWin32Window
    {
        void RefreshConnection(ConnectionTag ct); //情報更新
        void RemoveConnection(ConnectionTag ct);
        Form AsForm();

        void SetSelectionStatus(SelectionStatus status);

        bool IgnoreErrors { get; }

    }

}
