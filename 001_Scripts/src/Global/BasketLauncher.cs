/*
 * Test panel that collects two numbers, an addition toggle, a model or number view and a guide
 * mode, and raises OnOpenBasket with them on click. Start registers the panel with ScBasketTest,
 * which subscribes to that event. Start then fills the dropdowns and shows the default values.
 * ScBasketTest hides the panel when the basket opens, and BasketIsClosing shows it again.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using TalreLin.BigNumbers.Core.Basket;

public class BasketLauncher : MonoBehaviour
{
    public event BasketLauncherEvent OnOpenBasket;
    public delegate void BasketLauncherEvent(int num1, int num2, bool IsAddition, bool ShowNumber, BkBasket.GuideMode _GuideMode);

    /// <summary>
    /// Defaults pushed into the widgets at Start: 5 + 3, with the number view off.
    /// </summary>
    int m_FirstNumber       = 5;
    int m_SecondNumber      = 3;
    bool m_IsAddition       = true;    
    private bool m_ShowNumber;
    private BkBasket.GuideMode m_GuideMode;

    [SerializeField]
    private InputField  m_InputFirstNumber;
    [SerializeField]
    private InputField  m_InputSecondNumber;
    [SerializeField]
    private Toggle      m_ToggleIsAddition;
    [SerializeField]
    private Dropdown    m_DropdownModel;
    [SerializeField]
    private Dropdown    m_DropdownGuideMode;
    [SerializeField]
    private Button      m_OpenBasketButton;
    
    void Awake()
    {

    }
    private void Start()
    {
        m_OpenBasketButton.onClick.AddListener(OnOpenBasketButtonCliked);
        ScBasketTest.Inst.SetBasketLauncher(this);

        // Index 0 is the model view and index 1 is the number view; m_ShowNumber maps to these two
        // indices in both directions.
        var _ElementModel = new System.Collections.Generic.List<string>();
        _ElementModel.Add("Model");
        _ElementModel.Add("Number");
        m_DropdownModel.ClearOptions();
        m_DropdownModel.AddOptions(_ElementModel);

        _ElementModel.Clear();
        // The dropdown index is cast straight to GuideMode, so index and value line up only while
        // the enum values run consecutively from 0.
        string[] listMode = System.Enum.GetNames(typeof(BkBasket.GuideMode));
        for (int i = 0; i < listMode.Length; i++)
        {
            _ElementModel.Add(listMode[i]);
        }
        m_DropdownGuideMode.ClearOptions();
        m_DropdownGuideMode.AddOptions(_ElementModel);

        RefresValue();
    }
    
    void OnOpenBasketButtonCliked()
    {
        // The widgets are read first so the event carries what is on screen, not the values from
        // the last click.
        ReadInput();

        if (OnOpenBasket != null)
            OnOpenBasket(m_FirstNumber, m_SecondNumber, m_IsAddition, m_ShowNumber, m_GuideMode);
    }

    void RefresValue()
    {
        m_InputFirstNumber.text     = m_FirstNumber.ToString();
        m_InputSecondNumber.text    = m_SecondNumber.ToString();
        m_ToggleIsAddition.isOn     = m_IsAddition;
        m_DropdownModel.value       = m_ShowNumber ? 1 : 0;
        m_DropdownModel.RefreshShownValue();
        m_DropdownGuideMode.value   = (int)m_GuideMode;
        m_DropdownGuideMode.RefreshShownValue();
    }
    void ReadInput()
    {
        // A failed parse sets the field to 0, so text such as abc opens the basket with 0.
        int.TryParse(m_InputFirstNumber.text, out m_FirstNumber);
        int.TryParse(m_InputSecondNumber.text, out m_SecondNumber);
        m_IsAddition    = m_ToggleIsAddition.isOn;
        m_ShowNumber    = m_DropdownModel.value == 1;
        m_GuideMode     = (BkBasket.GuideMode)m_DropdownGuideMode.value;
    }
    public void ShowPanel(bool _On)
    {
        gameObject.SetActive(_On);
    }
    public void BasketIsClosing()
    {
        ShowPanel(true);
    }
}
