/*
 * Declares callback signatures for field and input events: most take the affected FieldModel, some
 * add an on/off flag or width and height limits, and others carry a menu item id, an InputModel or
 * raw command bytes.
 */
using System.Windows;

namespace LandaLix.Models
{
    public delegate void MoveFinishedDelegate(FieldModel field);

    public delegate void CloseDelegate(FieldModel field);

    public delegate void EditSizePositionDelegate(FieldModel field);

    public delegate void OccupyDelegate(FieldModel field, bool occupy);

    public delegate void MaximizeDelegate(FieldModel field, bool maximize);

    public delegate void CBDModeDelegate(FieldModel field);

    public delegate void MenuItemClickDelegate(string id);

    public delegate void InputClickDelegate(InputModel input);

    public delegate void EditFieldSizePositionDelegate(FieldModel field, int maxWidth, int maxHeight);

    public delegate void SendCommandDelegate(byte[] command);
}
