/*
 * Checks how SerialPinTriggerState turns a series of pin levels into signals under each trigger
 * policy. Level policies follow the level, edge policies fire on one edge only, toggle policies
 * alternate on and off on their edge, and a pin without a policy only records its level. Each
 * state keeps the last level it saw, so every expected signal depends on the levels given before
 * it.
 */
using Xunit;
using Signal = IXVAVIO.SerialPinTriggerState.Signal;

namespace IXVAVIO.Tests
{
    public class SerialPinTriggerStateTests
    {
        /// <summary>
        /// The levels are taken from the class under test, so the tests follow whatever values it
        /// uses.
        /// </summary>
        private static readonly int LOW = SerialPinTriggerState.PIN_LOW;
        private static readonly int HIGH = SerialPinTriggerState.PIN_HIGH;

        [Fact]
        public void levelPoliciesFollowThePinLevel()
        {
            SerialPinTriggerState high = new SerialPinTriggerState("DSR", SerialEventTriggerPolicy.kSignalHighIsOn);
            Assert.Equal(Signal.kSignalOn, high.updateAndGenerateTrigger(HIGH));
            // A repeated HIGH is no change and gives no action; the change to LOW turns the signal
            // off.
            Assert.Equal(Signal.kNoAction, high.updateAndGenerateTrigger(HIGH));
            Assert.Equal(Signal.kSignalOff, high.updateAndGenerateTrigger(LOW));

            SerialPinTriggerState low = new SerialPinTriggerState("DSR", SerialEventTriggerPolicy.kSignalLowIsOn);
            // Under low-is-on the very first update already gives a signal, here off for HIGH.
            Assert.Equal(Signal.kSignalOff, low.updateAndGenerateTrigger(HIGH));
            Assert.Equal(Signal.kSignalOn, low.updateAndGenerateTrigger(LOW));
        }

        [Fact]
        public void edgePoliciesSignalOnTheirEdgeOnly()
        {
            SerialPinTriggerState rising = new SerialPinTriggerState("CTS", SerialEventTriggerPolicy.kRisingEdge);
            // The first HIGH counts as a rising edge, so a new state starts from low.
            Assert.Equal(Signal.kSignalOn, rising.updateAndGenerateTrigger(HIGH));
            Assert.Equal(Signal.kNoAction, rising.updateAndGenerateTrigger(LOW));
            Assert.Equal(Signal.kSignalOn, rising.updateAndGenerateTrigger(HIGH));

            SerialPinTriggerState falling = new SerialPinTriggerState("CTS", SerialEventTriggerPolicy.kFallingEdge);
            // For the falling policy that first HIGH is a rising edge and gives nothing.
            Assert.Equal(Signal.kNoAction, falling.updateAndGenerateTrigger(HIGH));
            Assert.Equal(Signal.kSignalOn, falling.updateAndGenerateTrigger(LOW));
        }

        [Fact]
        public void togglingEdgePoliciesAlternateOnAndOff()
        {
            SerialPinTriggerState rising = new SerialPinTriggerState("RI", SerialEventTriggerPolicy.kRisingEdgeToggles);
            Assert.Equal(Signal.kSignalOn, rising.updateAndGenerateTrigger(HIGH));
            // Falling edges under a rising toggle give no signal; their results are not checked.
            rising.updateAndGenerateTrigger(LOW);
            Assert.Equal(Signal.kSignalOff, rising.updateAndGenerateTrigger(HIGH));
            rising.updateAndGenerateTrigger(LOW);
            Assert.Equal(Signal.kSignalOn, rising.updateAndGenerateTrigger(HIGH));

            // A pin synced to high starts from "off": the next falling edge turns the signal on
            SerialPinTriggerState falling = new SerialPinTriggerState("RI", SerialEventTriggerPolicy.kFallingEdgeToggles);
            // Syncing sets the level without producing a signal, so the LOW that follows is a
            // falling edge.
            falling.syncToActualPinState(HIGH);
            Assert.Equal(Signal.kSignalOn, falling.updateAndGenerateTrigger(LOW));
            falling.updateAndGenerateTrigger(HIGH);
            Assert.Equal(Signal.kSignalOff, falling.updateAndGenerateTrigger(LOW));
        }

        [Fact]
        public void disabledPinOnlyTracksItsState()
        {
            // Constructed without a policy: updates still record the level.
            SerialPinTriggerState pin = new SerialPinTriggerState("DSR");
            Assert.Equal(Signal.kNoAction, pin.updateAndGenerateTrigger(HIGH));
            Assert.True(pin.isPinInHighState());

            pin.setTriggerPolicy(SerialEventTriggerPolicy.kSignalHighIsOn);
            // Resetting after a policy was set drops the policy again and puts the level back to
            // low, so the following HIGH gives no action.
            pin.disableAndResetPinTrigger();
            Assert.True(pin.isPinInLowState());
            Assert.Equal(Signal.kNoAction, pin.updateAndGenerateTrigger(HIGH));
        }
    }
}
