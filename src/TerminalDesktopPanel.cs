using UnityEngine;
using UnityEngine.UI;

public class TerminalDesktopPanel : MonoBehaviour
{
    [SerializeField] private Button _shopButton;
    [SerializeField] private Button _exitButton;

    public void Initialize(ComputerTerminal terminal)
    {
        _shopButton.onClick.AddListener(terminal.ShowShopBrowser);
        _exitButton.onClick.AddListener(terminal.LocalLeaveComputer);
    }
}
