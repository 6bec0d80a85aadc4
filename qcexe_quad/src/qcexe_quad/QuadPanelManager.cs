using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace qcexe_quad
{
    /// <summary>
    /// Shows six tiles at a time: the slots of the grid take the panels from the first visible one
    /// on; paging moves the first visible panel.
    /// </summary>
    public class QuadPanelManager
    {
        private List<Canvas> m_slots = new List<Canvas>();
        private List<QuadPanel> m_panels = new List<QuadPanel>();
        private UniformGrid m_grid;

        public int _firstVisiblePanel;

        public void addSlot(Canvas _slot)
        {
            m_slots.Add(_slot);
        }

        public void setGrid(ref UniformGrid _grid)
        {
            m_grid = _grid;
        }

        public void addPanel(QuadPanel _panel)
        {
            m_panels.Add(_panel);
        }

        public void arrange()
        {
            clear();
            for (int i = 0; i < m_slots.Count; i++)
            {
                if (_firstVisiblePanel + i < m_panels.Count)
                {
                    m_slots[i].Children.Add(m_panels[_firstVisiblePanel + i].canvas);
                }
                m_grid.Children.Add(m_slots[i]);
            }
        }

        public void clear()
        {
            foreach (Canvas slot in m_slots)
            {
                slot.Children.Clear();
            }
            m_grid.Children.Clear();
        }
    }
}
