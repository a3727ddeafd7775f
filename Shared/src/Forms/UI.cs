/*
 * Copies values between a form's controls and the fields of a data object, pairing each field with
 * the control of the same name. Fields are picked by Reflection.getFields using an attribute type
 * name, "ConfigurableAttribute" by default. Only the form's direct controls are searched, so
 * controls inside panels or group boxes are not matched.
 */
using System.Reflection;
using System.Windows.Forms;

namespace Shared.Forms
{
	/// <summary>
	/// Summary description for UI.
	/// </summary>
	public class UI
	{
		public static void loadControls(Form form, object dataSource)
		{
			loadControls(form, dataSource, "ConfigurableAttribute");
		}

		public static void loadControls(Form form, object dataSource, string attributeType)
		{
			FieldInfo[] fields = Reflection.getFields(dataSource, attributeType);
			foreach (FieldInfo field in fields)
			{
				foreach (Control ctrl in form.Controls)
				{
					if (field.Name == ctrl.Name)
					{
						if (ctrl is TextBox)
						{
							ctrl.Text = System.Convert.ToString(field.GetValue(dataSource));
						}
						else if (ctrl is ComboBox)
						{
							// The combo box selects the item whose text equals the value, else its
							// first item.
							safeSetSelectedValue((ComboBox) ctrl, System.Convert.ToString(field.GetValue(dataSource)), true);
						}
					}
				}
			}
		}


		public static void saveControls(Form form, object dataSource)
		{
			saveControls(form, dataSource, "ConfigurableAttribute");
		}

		public static void saveControls(Form form, object dataSource, string attributeType)
		{
			FieldInfo[] fields = Reflection.getFields(dataSource, attributeType);
			foreach (FieldInfo field in fields)
			{
				foreach (Control ctrl in form.Controls)
				{
					if (field.Name == ctrl.Name)
					{
						if (ctrl is TextBox || ctrl is ComboBox)
						{
							// Control text is stored as a string, so the field must accept a
							// string.
							field.SetValue(dataSource, ctrl.Text);
						}
					}
				}
			}
		}

		public static void safeSetSelectedValue(ComboBox list, string newValue, bool selectFirstIfFailed)
		{
			for (int i=0; i<list.Items.Count; i++)
			{
				if (list.Items[i].ToString() == newValue)
				{
					list.SelectedIndex = i;
					return;
				}
			}
			// With no match and an empty list, the selection is left unchanged.
			if (selectFirstIfFailed && (list.Items.Count > 0))
			{
				list.SelectedIndex = 0;
			}
		
		
		}


	}
}
