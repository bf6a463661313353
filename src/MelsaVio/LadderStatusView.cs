/*
 * A WinForms user control that holds a ladder program together with the instance that runs it. The
 * control can be created without arguments, building its own empty program and instance, or it can
 * be handed both by the caller.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MelsaVio.Ladder;

namespace MelsaVio;

public class LadderStatusView : UserControl
{
    public LadderInstance Instance { get; }
    public LadderProgram Program { get; }

    private bool enableUpdates = false;
    public bool EnableUpdates
    {
        get => enableUpdates;
        set => enableUpdates = value;
    }

    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Builds a program named "TestLadder" and an instance whose Ladder is that same program
    /// object.
    /// </summary>
    protected LadderStatusView()
    {

        this.InitializeComponent();

        var instanceLibrary = new InstanceLibrary(new LadderLibrary());
        Program = new LadderProgram {Name = "TestLadder"};
        Instance = new LadderInstance {Ladder = Program, InstanceLibrary = instanceLibrary};
    }

    /// <summary>
    /// Stores both arguments as given, without linking the instance to the program.
    /// </summary>
    public LadderStatusView(LadderInstance instance, LadderProgram program)
    {
        this.InitializeComponent();
        Instance = instance;
        Program = program;
    }    
    
    /// <summary>
    /// The container is released only when disposing is true, not on the finalizer path.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null)) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }    
    
    /// <summary>
    /// Creates the container that Dispose later releases.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.AutoScaleMode = AutoScaleMode.Font;
    }
}
