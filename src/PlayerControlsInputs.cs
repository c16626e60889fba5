using UnityEngine.InputSystem;

namespace PlayerControlsInputsNamespace
{
    /// <summary>
    /// Lo que Unity genera desde el asset de acciones del juego: el mapa Player y el mapa UI,
    /// cada acción con su binding de teclado/ratón y su binding de mando.
    /// </summary>
    public class PlayerControlsInputs
    {
        public readonly PlayerActions Player = new PlayerActions();
        public readonly UIActions UI = new UIActions();

        public class PlayerActions
        {
            private readonly InputActionMap m_Player = new InputActionMap("Player");
            public readonly InputAction Move, Look, Sprint, Crouch, Interact, Sonar, EquipBeacon, PlaceBeacon, Throw;

            public PlayerActions()
            {
                Move = m_Player.AddAction("Move", InputActionType.Value, "<Gamepad>/leftStick");
                Move.AddCompositeBinding("2DVector")
                    .With("Up", "<Keyboard>/w").With("Down", "<Keyboard>/s")
                    .With("Left", "<Keyboard>/a").With("Right", "<Keyboard>/d");
                Look = m_Player.AddAction("Look", InputActionType.Value, "<Mouse>/delta");
                Look.AddBinding("<Gamepad>/rightStick");
                Sprint = Button("Sprint", "<Keyboard>/leftShift", "<Gamepad>/leftStickPress");
                Crouch = Button("Crouch", "<Keyboard>/leftCtrl", "<Gamepad>/buttonEast");
                Interact = Button("Interact", "<Keyboard>/e", "<Gamepad>/buttonWest");
                Sonar = Button("Sonar", "<Keyboard>/q", "<Gamepad>/buttonNorth");
                EquipBeacon = Button("EquipBeacon", "<Keyboard>/f", "<Gamepad>/leftShoulder");
                PlaceBeacon = Button("PlaceBeacon", "<Keyboard>/g", "<Gamepad>/rightShoulder");
                Throw = Button("Throw", "<Mouse>/leftButton", "<Gamepad>/rightTrigger");
            }

            private InputAction Button(string name, string keyboardOrMouse, string gamepad)
            {
                var action = m_Player.AddAction(name, InputActionType.Button, keyboardOrMouse);
                action.AddBinding(gamepad);
                return action;
            }

            public void Enable() => m_Player.Enable();
            public void Disable() => m_Player.Disable();
        }

        public class UIActions
        {
            private readonly InputActionMap m_UI = new InputActionMap("UI");
            public readonly InputAction Point, Click, Navigate, select;

            public UIActions()
            {
                Point = m_UI.AddAction("Point", InputActionType.PassThrough, "<Mouse>/position");
                Click = m_UI.AddAction("Click", InputActionType.Button, "<Mouse>/leftButton");
                Navigate = m_UI.AddAction("Navigate", InputActionType.Value, "<Gamepad>/leftStick");
                Navigate.AddCompositeBinding("2DVector")
                    .With("Up", "<Keyboard>/upArrow").With("Down", "<Keyboard>/downArrow")
                    .With("Left", "<Keyboard>/leftArrow").With("Right", "<Keyboard>/rightArrow");
                select = m_UI.AddAction("select", InputActionType.Button, "<Keyboard>/enter");
                select.AddBinding("<Gamepad>/buttonSouth");
            }

            public void Enable() => m_UI.Enable();
            public void Disable() => m_UI.Disable();
        }
    }
}
