/// <summary>
/// Bundles a CLogic, its CLogicParams and an ECommand value through plain get/set properties, with
/// no behaviour of its own. ToString prints the command, logic and params on three lines and writes
/// null for a missing logic or param.
/// </summary>
public class CLogicCommand {
  public enum ECommand {
    ADD,
    ADD_EXCLUSIVE,
    REMOVE,
    REMOVE_SINGLE,
    REMOVE_ALL
  };
  
  private CLogic m_Logic;
  private CLogicParams m_Param;
  private ECommand m_eCommand;

  public CLogicParams Param {
    get { return m_Param; }
    set { m_Param = value; }
  }

  public CLogic Logic {
    get { return m_Logic; }
    set { m_Logic = value; }
  }

  public ECommand Command {
    get { return m_eCommand; }
    set { m_eCommand = value; }
  }

  public override string ToString() {
    string result = "Command: " + m_eCommand.ToString() + "\n";
    result += "Logic: " + (m_Logic == null ? "null" : m_Logic.ToString()) + "\n";
    result += "Param: " + (m_Param == null ? "null" : m_Param.ToString()) + "\n";

    return result;
  }
}
