/*
 * Handler type for events raised by a ParentGateButton, which receives the button.
 */
namespace TellaRel
{
    public delegate void ParentGateButtonEventHandler(ParentGateButton button);
}
