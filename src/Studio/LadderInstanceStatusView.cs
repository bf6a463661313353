/*
 * Shows the live state of one ladder instance: a running LED plus editable grids for the
 * instance's BIN, REG, FLT and interlock files. The first real load subscribes to connection
 * changes, monitor state changes and the grids' edit events, calling the connection and monitor
 * handlers once first so the view starts in the current state. Monitor updates enable the grids,
 * size them from the ladder's address database and feed them values through OnPLCUpdate. User
 * edits go the other way: each grid's handler parses the edited cell and writes it back with
 * Session.SetFile.
 */
namespace Studio
{
  using Device;
  using Ladder;
  using System;
  using System.Linq;
  using System.Windows.Forms;
  using WeifenLuo.WinFormsUI.Docking;

  /// <summary>
  /// A view to show the real-time status of a program, register bit field, and register bit field 
  /// </summary>
  public partial class LadderInstanceStatusView : LadderStatusView
  {
    private bool eventsLoaded, loaded;

    public LadderInstanceStatusView()
    {
      this.InitializeComponent();
      this.Dock = DockStyle.Fill;
    }

    public LadderInstanceStatusView(LadderInstance instance)
      : base( instance )
    {
      this.InitializeComponent();
      this.Dock = DockStyle.Fill;
    }

    protected override CreateParams CreateParams
    {
      get
      {
        var parentParams = base.CreateParams;
        // Adds an extended window style bit to the flags the base class already returns, keeping
        // those flags.
        parentParams.ExStyle |= 0x02000000;
        return parentParams;
      }
    }

    protected override void OnLoad( EventArgs e )
    {
      if( this.DesignMode )
        return;

      // OnLoad can run more than once; after the first time it returns early so handlers are not
      // subscribed twice, and base.OnLoad is skipped as well.
      if( this.loaded )
        return;

      this.loaded = true;

      if( !this.eventsLoaded )
      {
        this.Disposed += OnDisposed;

        this.OnConnectionChanged( Session.Instance );
        Session.ConnectionChanged += OnConnectionChanged;

        this.registerGridREG.ViewValueChanged += OnValueChangedREG;
        this.registerGridFLT.ViewValueChanged += OnValueChangedFLT;
        this.registerGridBIN.ViewValueChanged += OnValueChangedBIN;
        this.registerGridXLK.ViewValueChanged += OnValueChangedXLK;

        this.eventsLoaded = true;

        this.OnMonitorStateChanged( Monitor.Monitoring );
        Monitor.StateChanged += OnMonitorStateChanged;
      }

      base.OnLoad( e );
    }

    /// <summary>
    /// Session and Monitor events are static, so unsubscribing here stops them calling back into a
    /// disposed control.
    /// </summary>
    private void OnDisposed( object sender, EventArgs e )
    {
      Session.ConnectionChanged -= OnConnectionChanged;
      Monitor.StateChanged -= OnMonitorStateChanged;
    }

    public void OnStatusUpdate( InstanceStatus[] status )
    {
      try
      {
        this.BeginInvoke( new Action( () =>
        {
          // The status array is indexed by this instance's scope ID; a null array leaves the LED
          // off. The update is queued onto the UI thread.
          this.ledRunning.State = status?.ElementAtOrDefault( (int)this.Instance.Scope.ID ).Running ?? false;
        } ) );
      }
      catch( InvalidOperationException )
      {
        // happens when the form terminates in the middle of an invoke
      }
    }

    public void OnMonitorStateChanged( bool monitor )
    {
      this.BeginInvoke( new Action( () =>
      {
        foreach( Control control in this.tabPageBIN.Controls )
          control.Enabled = monitor;

        foreach( Control control in this.tabPageFLT.Controls )
          control.Enabled = monitor;

        foreach( Control control in this.tabPageREG.Controls )
          control.Enabled = monitor;

        foreach (Control control in this.tabPageILK.Controls)
          control.Enabled = monitor;

        if( monitor )
        {
          AddressDB addressDB = this.Instance.Ladder?.AddressDB;
          if( addressDB != null )
          {
            var addr = addressDB.GetHighest( FileType.BIN );
            // Each BIN index holds 32 bits, so a highest BIN index of 3 gives (3 + 1) * 32 = 128
            // LEDs. An Exception-typed result gives zero cells.
            this.registerGridBIN.CellCount = addr.Type == FileType.Exception ? 0 : ( addr.Index + 1 ) * 32;

            addr = addressDB.GetHighest( FileType.REG );
            this.registerGridREG.CellCount = addr.Type == FileType.Exception ? 0 : addr.Index + 1;

            addr = addressDB.GetHighest( FileType.FLT );
            this.registerGridFLT.CellCount = addr.Type == FileType.Exception ? 0 : addr.Index + 1;

            // Refills the grids from the latest state right after resizing, so new cells show
            // values at once.
            this.OnPLCUpdate( Monitor.CurrentState );
          }
        }
      } ) );
    }

    public void OnPLCUpdate( PLCUpdate update )
    {
      if( this.Instance == null )
        return;

      var files = update.Files[this.Instance.Scope];
      if( files == null || files.Count == 0 )
        return;

      foreach( var i in files )
      {
        FileType type = i.Key.Type;
        int index = i.Key.Index;

        switch( type )
        {
          case FileType.REG:
            this.registerGridREG.SetValue( index, i.Value.ToString() );
            break;

          case FileType.FLT:
            // Reinterprets the stored value's bits as a float rather than converting it
            // numerically, so 0x3F800000 displays as 1.0000.
            float flt = BitConverter.ToSingle( BitConverter.GetBytes( i.Value ), 0 );
            this.registerGridFLT.SetValue( index, string.Format( "{0:F4}", flt ) );
            break;

          case FileType.BIN:
            this.registerGridBIN.SetValue( index, i.Value );
            break;

          case FileType.XLK:
            // Folds bits 8 to 15 onto bits 0 to 7, so 0x0100 becomes 0x0101 and lights the same
            // LED as 0x0001.
            this.registerGridXLK.SetValue( index, (i.Value >> 8) | i.Value );
            break;
        }
      }
    }

    private void ClearStatus()
    {
      this.registerGridREG.ClearRegisterValues();
      this.registerGridFLT.ClearRegisterValues();
      this.registerGridBIN.ClearRegisterValues();
      this.registerGridXLK.ClearRegisterValues();
    }

    private void OnConnectionChanged( Session session )
    {
      // Blanks all four grids on any connection change; the session argument is not used.
      this.ClearStatus();
    }

    private void OnValueChangedREG( int index, Studio.RegisterView view )
    {
      if( Session.Get( out Session session ) )
      {
        int value = 0;
        // A "0x" or "0X" prefix with at least one digit parses as invariant hex, so "0x1F" gives
        // 31. Other text parses as decimal. Text that fails to parse writes nothing.
        if( view.Text.Length > 2 && view.Text[0] == '0' && char.ToLower( view.Text[1] ) == 'x' )
        {
          if( !int.TryParse( view.Text.AsSpan( 2 ), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out value ) )
            return;
        }
        else if( !int.TryParse( view.Text, out value ) )
        {
          return;
        }

        FileAddress addr = new FileAddress
        {
          Scope = this.Instance.Scope,
          Type = FileType.REG,
          Index = (byte)index
        };

        session.SetFile( addr, value );
      }  
    }

    private void OnValueChangedXLK( int index, LED led )
    {
      if( Session.Get( out Session session ) )
      {
        // Writes the inverse of the LED's current state, so clicking a lit LED writes 0.
        int val = led.State ? 0 : 1;
        // Indices 0 to 7 are the IN row and 8 to 15 the OUT row. Index 10 maps to OUT, column 2.
        FileAttribute attr = (index < 8) ? FileAttribute.IN : FileAttribute.OUT;
         
        if( FileAddress.DoTypeMapping( this.Instance.Scope, FileType.XLK, (byte)(index % 8), attr, out var fileAddress ) )
          session.SetFile( fileAddress, val );
      }
    }

    private void OnValueChangedFLT( int index, RegisterView view )
    {
      if( Session.Get( out Session session ) )
      {
        float value = 0;
        // Parses with the current culture, unlike the hex path of REG, so the decimal separator
        // follows the user's locale.
        if( !float.TryParse( view.Text, out value ) )
          return;

        FileAddress addr = new FileAddress( this.Instance.Scope, FileType.FLT, (byte)index, FileAttribute.Absolute );

        session.SetFile( addr, value );
      }
    }

    private void OnValueChangedBIN( int index, LED led )
    {
      if( Session.Get( out Session session ) )
      {
        int val = led.State ? 0 : 1;

        if( FileAddress.DoTypeMapping( this.Instance.Scope, FileType.BIN, (byte)index, FileAttribute.None, out var fileAddress ) )
        {
          session.SetFile( fileAddress, val );
        }
      }
    }

    private void button1_Click( object sender, EventArgs e )
    {
      // Shows or hides the whole register tab area, leaving only the header panel.
      this.regTabControl.Visible = !this.regTabControl.Visible;
    }
  }
}
