/*
 * Shows one child panel at a time. On Start it indexes the direct children by name and, if a start
 * panel is assigned, shows it and hides the rest. SetActivePanel then hides the current panel and
 * shows the named one.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PanelSwitcher : MonoBehaviour
{
    [SerializeField]
	private GameObject _activePanel;
    private Dictionary<string, GameObject> _panels = new Dictionary<string, GameObject>();
    
    private void _Initialize()
    {
        _InitializePanels();
        _InitializeStartPanel();
    }

    private void _InitializePanels()
    {
        var _childCnt = transform.childCount;
        for (int i = 0; i < _childCnt; ++i)
        {
            var _child = transform.GetChild(i).gameObject;
            // Dictionary.Add throws on a repeated name, so sibling panels need distinct names.
            _panels.Add(_child.name, _child);
        }
    }

    private void _InitializeStartPanel()
    {
        if (_activePanel == null)
        {
            return;
        }
        _Activate(_activePanel);
        var _panelKvps = _panels.Where(kvp => kvp.Key != _activePanel.name);
        foreach (var kvp in _panelKvps)
        {
            _Deactivate(kvp.Value);
        }
    }

    public GameObject SetActivePanel(string panelName)
    {
        Reset();
        // An unknown name throws KeyNotFoundException after the current panel has already been
        // hidden.
        _Activate(_panels[panelName]);
		return _activePanel;
    }

    public void Reset()
    {
        if (_activePanel != null) { _Deactivate(_activePanel); }
    }

    private void _Deactivate(GameObject panel)
    {
        panel.SetActive(false);
    }

    private void _Activate(GameObject panel)
    {
		// Recording the panel here is what lets Reset and the next SetActivePanel hide it.
		_activePanel = panel;
        panel.SetActive(true);
    }

    // Use this for initialization
    void Start()
    {
        _Initialize();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
