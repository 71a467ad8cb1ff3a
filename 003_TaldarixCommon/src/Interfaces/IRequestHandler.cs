using System.Collections.Generic;
using Taldarix.SonoLab.APIClient.Interfaces;

namespace Taldarix.Common.Interfaces
{
    public interface IRequestHandler
    {
        /// <summary>
        /// Abort the current method
        /// </summary>
        /// <returns>Reply with success or the failed exception</returns>
        Reply AbortMethod();

        /// <summary>
        /// Adjust fluid levels in the tank
        /// </summary>
        /// <returns>Reply with success or the failed exception</returns>
        Reply AdjustWaterLevel();

        /// <summary>
        /// Disable auto-fill to the water tank
        /// </summary>
        /// <param name="isEnabled">boolean value to determine if Autofill is or isn't enabled</param>
        /// <returns>Reply with success or the failed exception</returns>
        Reply AutoFillEnabled(bool isEnabled);

        /// <summary>
        /// Circulate water through the chiller network if the tank has enough water
        /// </summary>
        /// <returns>Reply with success or the failed exception</returns>
        Reply CirculateWater();

        /// <summary>
        /// Clear all method information from SonoLab software
        /// </summary>
        /// <returns>Reply with success or the failed exception</returns>
        Reply ClearMethod();

        /// <summary>
        /// Allows the device to connect back and forth between API function calls
        /// It will return the device information if the authentication is valid and
        /// return and error if the connection can't be established.
        /// </summary>
        Reply Connect(string[] args);

        /// <summary>
        /// Get's the opposite (opposite of current door state) cover opene value. If cover is open
        /// call method will telling instrument to close and vice versa. 
        /// </summary>
        /// <returns>Reply with success or the failed exception</returns>
        Reply CoverControl();

        /// <summary>
        /// Commands hardware to open or close the cover
        /// </summary>
        /// <param name="isCoverOpen">Value to determine if the instrument cover is open</param>
        /// <returns>Reply with success or the failed exception</returns>
        Reply CoverControl(bool isCoverOpen);

        /// <summary>
        /// Toggles the degas pump between being on and being off
        /// </summary>
        /// <param name="isDegasOn">boolean value to determine if the degas pump is on</param>
        Reply DegasPumpControl(bool isDegasOn);

        /// <summary>
        /// Disconnects the API from SonoLab
        /// </summary>
        Reply Disconnect();

        /// <summary>
        /// Gets the opposite (not current state - current state opened calls method to close and vice versa) downholder state value.
        /// </summary>
        /// <returns>Reply with success or the failed exception</returns>
        Reply DownholderControl(bool isOpen);

        /// <summary>
        /// Commands the instrument to drain the tank of water
        /// </summary>
        /// <returns>Reply with success or the failed exception</returns>
        Reply DrainWater();

        /// <summary>
        /// Fetches the current instrument's diagnostics
        /// </summary>
        /// <returns>Returns device connection status</returns>
        Reply GetDeviceStatus();

        /// <summary>
        /// RFID controls the cover state with barcode bool so this
        /// value will stay as false
        /// </summary>
        /// <returns>Returns cover state</returns>
        Reply GetDownholderIsOpen();

        /// <summary>
        /// Gets the downholder's present state
        /// </summary>
        /// <returns>Reply with success or the failed exception</returns>
        Reply GetDownholderIsPlatePresent();

        /// <summary>
        /// Queries SonoLab for a list of methods that SonoLab has access to
        /// </summary>
        /// <returns>Reply with success or the failed exception</returns>
        Reply GetMethodsList();

        /// <summary>
        /// This returns the position that is sent in a Request.
        /// </summary>
        /// <returns>Returns the position that is specified in the request.</returns>
        Reply GetPosition();

        /// <summary>
        /// Determine which request is being made and react appropriately.
        /// </summary>
        /// <param name="request">Request data</param>
        /// <returns>Reply with success or the failed exception</returns>
        Reply HandleRequest(Request request);

        /// <summary>
        /// Used by the logic to determine if a rack or a plate is in the holder.
        /// NOTE: Not implemented yet.
        /// </summary>
        /// <returns>RFID doesn't use this, always returns false,
        /// eventually determine if a useable plate is in the downholder.</returns>
        bool IsDownholderPresent();

        /// <summary>
        /// Controls the light within the instrument's cabinet
        /// </summary>
        /// <param name="isLightOn">Bool value to determine if the light is on</param>
        /// <returns>Reply with success or the failed exception</returns>
        Reply LightControl(bool isLightOn);

        /// <summary>
        /// Prepares a user defined method for running on the SonoLab
        /// </summary>
        Reply LoadMethod(string methodName);

        /// <summary>
        /// Move the head to a specific position
        /// </summary>
        /// <param name="valuesText">values to move to</param>
        /// <returns>Reply with success or the failed exception</returns>
        Reply MoveAbsolute(string valuesText);

        /// <summary>
        /// Homes the head.
        /// </summary>
        /// <returns>Reply with success or the failed exception</returns>
        Reply MoveHome();

        /// <summary>
        /// Move the head by an x,y,z amount
        /// </summary>
        /// <param name="valuesText">x,y,z values in mm to move to</param>
        /// <returns>Reply with success or the failed exception</returns>
        Reply MoveRelative(string valuesText);

        /// <summary>
        /// Moves to the specified instrument position
        /// </summary>
        /// <param name="position">Predefined instrument location</param>
        /// <returns>Reply with success or the failed exception</returns>
        Reply MoveToInstrumentLocation(InstrumentLocation position);

        /// <summary>
        /// Sets the degas override for the method
        /// </summary>
        /// <param name="overrideDegas">Wether or not to override degas status</param>
        /// <returns>Reply with success or the failed exception</returns>
        Reply OverrideDegas(bool overrideDegas);

        /// <summary>
        /// Sets override degas temperature status's based on user input. If false
        /// the status will follow the method in use.
        /// </summary>
        /// <param name="overrideTemp">Value to override temp status</param>
        /// <returns>Reply with success or the failed exception</returns>
        Reply OverrideTemp(bool overrideTemp);

        /// <summary>
        /// Calls the pause method to SonoLab to pause the current run method.
        /// </summary>
        /// <returns>Reply with success or the failed exception</returns>
        Reply PauseMethod();

        /// <summary>
        /// Calls the resume method to SonoLab to resume the current paused run method.
        /// </summary>
        /// <returns>Reply with success or the failed exception</returns>
        Reply ResumeMethod();

        /// <summary>
        /// Run the current method.
        /// </summary>
        /// <param name="positions">The IList<HolderPosition> positions can be null or empty to run all positions in the method.</param>
        /// <returns>Reply with success or the failed exception</returns>
        Reply RunMethod(List<HolderPosition> positions = null);

        /// <summary>
        /// Toggles instrument schedule between on and off
        /// </summary>
        /// <param name="isEnabled">boolean value to determine if the schedule is to be enabled</param>
        /// <returns>Reply with success or the failed exception</returns>
        Reply ScheduleEnabled(bool isEnabled);

        /// <summary>
        /// Stops any water from flowing to or from the tank
        /// </summary>
        /// <returns>Reply with success or the failed exception</returns>
        Reply StopWater();

    }
}
