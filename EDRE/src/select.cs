using System.Collections.Generic;
using System.Windows.Forms;

namespace dialog
{
	/// <summary>
	/// Modal board chooser opened by EDREApi.SelectDialog. It lists the boards that the driver
	/// reports; GetSerialNumber gives the serial number picked with OK, or 0 otherwise.
	/// </summary>
	public class select : Form
	{
		public select()
		{
			Text = "Select board";
			m_List.Dock = DockStyle.Fill;
			m_OK.Text = "OK";
			m_OK.Dock = DockStyle.Bottom;
			m_OK.DialogResult = DialogResult.OK;
			Controls.Add(m_List);
			Controls.Add(m_OK);
			AcceptButton = m_OK;

			EDRE.EDREApi board = new EDRE.EDREApi();
			int count = EDRE.API.EDRE_Query(0, EDRE.QUERY.APINUMDEV, 0);
			for (int i = 0; i < count; i++)
			{
				board.SerialNumber = EDRE.API.EDRE_Query(0, EDRE.QUERY.BRDSERIALNO, i);
				m_SerialNumbers.Add(board.SerialNumber);
				m_List.Items.Add(board.SerialNumber + "  " + board.StrBoardName());
			}
		}

		public int GetSerialNumber()
		{
			if (DialogResult != DialogResult.OK || m_List.SelectedIndex < 0)
				return 0;
			return m_SerialNumbers[m_List.SelectedIndex];
		}

		private ListBox m_List = new ListBox();
		private Button m_OK = new Button();
		private List<int> m_SerialNumbers = new List<int>();
	}
}
