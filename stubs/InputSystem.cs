// Stand-in for Unity's Input System (UnityEngine.InputSystem): an input actions asset read from a
// .inputactions file, whose actions start when the host presses a key bound to them.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        public InputActionAsset actions;
    }

    public class InputActionAsset
    {
        private readonly Dictionary<string, InputAction> actions = new Dictionary<string, InputAction>();

        /// <summary>
        /// Throws KeyNotFoundException for a name the asset lacks.
        /// </summary>
        public InputAction this[string actionName] => actions[actionName];

        public static InputActionAsset FromJson(string json)
        {
            var asset = new InputActionAsset();
            using JsonDocument document = JsonDocument.Parse(json);
            foreach (JsonElement map in document.RootElement.GetProperty("maps").EnumerateArray())
            {
                foreach (JsonElement action in map.GetProperty("actions").EnumerateArray())
                {
                    asset.actions[action.GetProperty("name").GetString()] = new InputAction();
                }
                foreach (JsonElement binding in map.GetProperty("bindings").EnumerateArray())
                {
                    asset.actions[binding.GetProperty("action").GetString()].bindings.Add(binding.GetProperty("path").GetString());
                }
            }
            return asset;
        }

        /// <summary>
        /// Starts each action bound to the path, e.g. "&lt;Keyboard&gt;/q", as a key press does.
        /// </summary>
        public void Press(string bindingPath)
        {
            foreach (InputAction action in actions.Values)
            {
                if (action.bindings.Contains(bindingPath))
                {
                    action.Start();
                }
            }
        }
    }

    public class InputAction
    {
        internal readonly List<string> bindings = new List<string>();

        public event Action<CallbackContext> started;

        internal void Start() => started?.Invoke(new CallbackContext());

        public struct CallbackContext
        {
        }
    }
}
