namespace WELNOLIO.Properties {
    using System;
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WELNOLIO.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string About {
            get {
                return ResourceManager.GetString("About", resourceCulture);
            }
        }
        
        internal static string Activation_text {
            get {
                return ResourceManager.GetString("Activation_text", resourceCulture);
            }
        }
        
        internal static string ActivationNotOK {
            get {
                return ResourceManager.GetString("ActivationNotOK", resourceCulture);
            }
        }
        
        internal static string ActivationOK {
            get {
                return ResourceManager.GetString("ActivationOK", resourceCulture);
            }
        }
        
        internal static string Address {
            get {
                return ResourceManager.GetString("Address", resourceCulture);
            }
        }
        
        internal static string Auto_calibration {
            get {
                return ResourceManager.GetString("Auto_calibration", resourceCulture);
            }
        }
        
        internal static string Auto_scan {
            get {
                return ResourceManager.GetString("Auto_scan", resourceCulture);
            }
        }
        
        internal static string Autocalibration_current {
            get {
                return ResourceManager.GetString("Autocalibration_current", resourceCulture);
            }
        }
        
        internal static string Autocalibration_started {
            get {
                return ResourceManager.GetString("Autocalibration_started", resourceCulture);
            }
        }
        
        internal static string Average {
            get {
                return ResourceManager.GetString("Average", resourceCulture);
            }
        }
        
        internal static string Battery_current_to_high {
            get {
                return ResourceManager.GetString("Battery_current_to_high", resourceCulture);
            }
        }
        
        internal static string Battery_voltage_high {
            get {
                return ResourceManager.GetString("Battery_voltage_high", resourceCulture);
            }
        }
        
        internal static string Battery_voltage_low {
            get {
                return ResourceManager.GetString("Battery_voltage_low", resourceCulture);
            }
        }
        
        internal static string Bridge_disabled {
            get {
                return ResourceManager.GetString("Bridge_disabled", resourceCulture);
            }
        }
        
        internal static string Calibrate {
            get {
                return ResourceManager.GetString("Calibrate", resourceCulture);
            }
        }
        
        internal static string CalibrateDesc {
            get {
                return ResourceManager.GetString("CalibrateDesc", resourceCulture);
            }
        }
        
        internal static string Calibration {
            get {
                return ResourceManager.GetString("Calibration", resourceCulture);
            }
        }
        
        internal static string Calibration_configuration_error {
            get {
                return ResourceManager.GetString("Calibration_configuration_error", resourceCulture);
            }
        }
        
        internal static string Calibration_index {
            get {
                return ResourceManager.GetString("Calibration_index", resourceCulture);
            }
        }
        
        internal static string Calibration_mode {
            get {
                return ResourceManager.GetString("Calibration_mode", resourceCulture);
            }
        }
        
        internal static string Calibration_value {
            get {
                return ResourceManager.GetString("Calibration_value", resourceCulture);
            }
        }
        
        internal static string CalibrationPage {
            get {
                return ResourceManager.GetString("CalibrationPage", resourceCulture);
            }
        }
        
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        internal static string Changed_Save_parameters {
            get {
                return ResourceManager.GetString("Changed_Save_parameters", resourceCulture);
            }
        }
        
        internal static string Clear_entire_EEPROM {
            get {
                return ResourceManager.GetString("Clear_entire_EEPROM", resourceCulture);
            }
        }
        
        internal static string Clear_error_counters {
            get {
                return ResourceManager.GetString("Clear_error_counters", resourceCulture);
            }
        }
        
        internal static string Clear_error_log {
            get {
                return ResourceManager.GetString("Clear_error_log", resourceCulture);
            }
        }
        
        internal static string Comm_auto_detect {
            get {
                return ResourceManager.GetString("Comm_auto_detect", resourceCulture);
            }
        }
        
        internal static string Comunication_options {
            get {
                return ResourceManager.GetString("Comunication_options", resourceCulture);
            }
        }
        
        internal static string Configuration_for_calibration_not_loaded {
            get {
                return ResourceManager.GetString("Configuration_for_calibration_not_loaded", resourceCulture);
            }
        }
        
        internal static string Configuration_loaded {
            get {
                return ResourceManager.GetString("Configuration_loaded", resourceCulture);
            }
        }
        
        internal static string Configuration_not_available {
            get {
                return ResourceManager.GetString("Configuration_not_available", resourceCulture);
            }
        }
        
        internal static string Configuration_not_loaded {
            get {
                return ResourceManager.GetString("Configuration_not_loaded", resourceCulture);
            }
        }
        
        internal static string Configuration_saved {
            get {
                return ResourceManager.GetString("Configuration_saved", resourceCulture);
            }
        }
        
        internal static string Constant_out_of_range {
            get {
                return ResourceManager.GetString("Constant_out_of_range", resourceCulture);
            }
        }
        
        internal static string Contents {
            get {
                return ResourceManager.GetString("Contents", resourceCulture);
            }
        }
        
        internal static string Controller_number {
            get {
                return ResourceManager.GetString("Controller_number", resourceCulture);
            }
        }
        
        internal static string Controller_software {
            get {
                return ResourceManager.GetString("Controller_software", resourceCulture);
            }
        }
        
        internal static string Controller_temperature_high {
            get {
                return ResourceManager.GetString("Controller_temperature_high", resourceCulture);
            }
        }
        
        internal static string Convert_parameters {
            get {
                return ResourceManager.GetString("Convert_parameters", resourceCulture);
            }
        }
        
        internal static string Converted {
            get {
                return ResourceManager.GetString("Converted", resourceCulture);
            }
        }
        
        internal static string Copy_All {
            get {
                return ResourceManager.GetString("Copy_All", resourceCulture);
            }
        }
        
        internal static string Current_ID {
            get {
                return ResourceManager.GetString("Current_ID", resourceCulture);
            }
        }
        
        internal static string Current_version {
            get {
                return ResourceManager.GetString("Current_version", resourceCulture);
            }
        }
        
        internal static string Data_loaded {
            get {
                return ResourceManager.GetString("Data_loaded", resourceCulture);
            }
        }
        
        internal static string Data_not_loaded {
            get {
                return ResourceManager.GetString("Data_not_loaded", resourceCulture);
            }
        }
        
        internal static string Data_version_is_not_matching_configuration {
            get {
                return ResourceManager.GetString("Data_version_is_not_matching_configuration", resourceCulture);
            }
        }
        
        internal static string Data_written {
            get {
                return ResourceManager.GetString("Data_written", resourceCulture);
            }
        }
        
        internal static string Decode_file {
            get {
                return ResourceManager.GetString("Decode_file", resourceCulture);
            }
        }
        
        internal static string Default_configuration_loaded {
            get {
                return ResourceManager.GetString("Default_configuration_loaded", resourceCulture);
            }
        }
        
        internal static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        internal static string Deviation_larger_than_20 {
            get {
                return ResourceManager.GetString("Deviation_larger_than_20", resourceCulture);
            }
        }
        
        internal static string Device_not_online {
            get {
                return ResourceManager.GetString("Device_not_online", resourceCulture);
            }
        }
        
        internal static string Device_version_repply_error {
            get {
                return ResourceManager.GetString("Device_version_repply_error", resourceCulture);
            }
        }
        
        internal static string Diagnostics_configuration_not_valid {
            get {
                return ResourceManager.GetString("Diagnostics_configuration_not_valid", resourceCulture);
            }
        }
        
        internal static string DiagnosticsTab {
            get {
                return ResourceManager.GetString("DiagnosticsTab", resourceCulture);
            }
        }
        
        internal static string Double_check_parameters {
            get {
                return ResourceManager.GetString("Double_check_parameters", resourceCulture);
            }
        }
        
        internal static string E_VERSION_MISMATCH {
            get {
                return ResourceManager.GetString("E_VERSION_MISMATCH", resourceCulture);
            }
        }
        
        internal static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }
        
        internal static string EEPROM_Read_Error {
            get {
                return ResourceManager.GetString("EEPROM_Read_Error", resourceCulture);
            }
        }
        
        internal static string Enable_autocalibration {
            get {
                return ResourceManager.GetString("Enable_autocalibration", resourceCulture);
            }
        }
        
        internal static string Encode_file {
            get {
                return ResourceManager.GetString("Encode_file", resourceCulture);
            }
        }
        
        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        internal static string Error_closing_communication {
            get {
                return ResourceManager.GetString("Error_closing_communication", resourceCulture);
            }
        }
        
        internal static string Error_counters {
            get {
                return ResourceManager.GetString("Error_counters", resourceCulture);
            }
        }
        
        internal static string Error_disabling_bridge {
            get {
                return ResourceManager.GetString("Error_disabling_bridge", resourceCulture);
            }
        }
        
        internal static string Error_during_checking_file_version {
            get {
                return ResourceManager.GetString("Error_during_checking_file_version", resourceCulture);
            }
        }
        
        internal static string Error_loading_configuration_Offline_mode {
            get {
                return ResourceManager.GetString("Error_loading_configuration_Offline_mode", resourceCulture);
            }
        }
        
        internal static string Error_loading_default_configuration {
            get {
                return ResourceManager.GetString("Error_loading_default_configuration", resourceCulture);
            }
        }
        
        internal static string Error_log {
            get {
                return ResourceManager.GetString("Error_log", resourceCulture);
            }
        }
        
        internal static string Error_opening_port {
            get {
                return ResourceManager.GetString("Error_opening_port", resourceCulture);
            }
        }
        
        internal static string Error_reading_data {
            get {
                return ResourceManager.GetString("Error_reading_data", resourceCulture);
            }
        }
        
        internal static string Error_saving_settings_to_registry {
            get {
                return ResourceManager.GetString("Error_saving_settings_to_registry", resourceCulture);
            }
        }
        
        internal static string Error_setting_operation_mode {
            get {
                return ResourceManager.GetString("Error_setting_operation_mode", resourceCulture);
            }
        }
        
        internal static string Error_setting_scaling_factor {
            get {
                return ResourceManager.GetString("Error_setting_scaling_factor", resourceCulture);
            }
        }
        
        internal static string Error_writing_data {
            get {
                return ResourceManager.GetString("Error_writing_data", resourceCulture);
            }
        }
        
        internal static string ErrorGridLogStart {
            get {
                return ResourceManager.GetString("ErrorGridLogStart", resourceCulture);
            }
        }
        
        internal static string ErrorGridOperatingTime {
            get {
                return ResourceManager.GetString("ErrorGridOperatingTime", resourceCulture);
            }
        }
        
        internal static string ErrorLogGridName {
            get {
                return ResourceManager.GetString("ErrorLogGridName", resourceCulture);
            }
        }
        
        internal static string ErrorLogGridNumber {
            get {
                return ResourceManager.GetString("ErrorLogGridNumber", resourceCulture);
            }
        }
        
        internal static string Errors_cleared {
            get {
                return ResourceManager.GetString("Errors_cleared", resourceCulture);
            }
        }
        
        internal static string Exit {
            get {
                return ResourceManager.GetString("Exit", resourceCulture);
            }
        }
        
        internal static string Failed {
            get {
                return ResourceManager.GetString("Failed", resourceCulture);
            }
        }
        
        internal static string File {
            get {
                return ResourceManager.GetString("File", resourceCulture);
            }
        }
        
        internal static string General_options {
            get {
                return ResourceManager.GetString("General_options", resourceCulture);
            }
        }
        
        internal static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }
        
        internal static string Import_entire_block {
            get {
                return ResourceManager.GetString("Import_entire_block", resourceCulture);
            }
        }
        
        internal static string Importing_old_parameters {
            get {
                return ResourceManager.GetString("Importing_old_parameters", resourceCulture);
            }
        }
        
        internal static string LabJack_U3 {
            get {
                return ResourceManager.GetString("LabJack_U3", resourceCulture);
            }
        }
        
        internal static string Language {
            get {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }
        
        internal static string Level {
            get {
                return ResourceManager.GetString("Level", resourceCulture);
            }
        }
        
        internal static string LJ_E1001 {
            get {
                return ResourceManager.GetString("LJ_E1001", resourceCulture);
            }
        }
        
        internal static string LJ_E1007 {
            get {
                return ResourceManager.GetString("LJ_E1007", resourceCulture);
            }
        }
        
        internal static string Load_configuration {
            get {
                return ResourceManager.GetString("Load_configuration", resourceCulture);
            }
        }
        
        internal static string Load_licence {
            get {
                return ResourceManager.GetString("Load_licence", resourceCulture);
            }
        }
        
        internal static string Load_parameters {
            get {
                return ResourceManager.GetString("Load_parameters", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap loadConfig {
            get {
                object obj = ResourceManager.GetObject("loadConfig", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string LOCK {
            get {
                return ResourceManager.GetString("LOCK", resourceCulture);
            }
        }
        
        internal static string LOCKED {
            get {
                return ResourceManager.GetString("LOCKED", resourceCulture);
            }
        }
        
        internal static string LOCKED_TO {
            get {
                return ResourceManager.GetString("LOCKED_TO", resourceCulture);
            }
        }
        
        internal static string Log_path {
            get {
                return ResourceManager.GetString("Log_path", resourceCulture);
            }
        }
        
        internal static string M_LOCKED {
            get {
                return ResourceManager.GetString("M_LOCKED", resourceCulture);
            }
        }
        
        internal static string M_OFFLINE {
            get {
                return ResourceManager.GetString("M_OFFLINE", resourceCulture);
            }
        }
        
        internal static string M_ONLINE {
            get {
                return ResourceManager.GetString("M_ONLINE", resourceCulture);
            }
        }
        
        internal static string M_UNLOCKED {
            get {
                return ResourceManager.GetString("M_UNLOCKED", resourceCulture);
            }
        }
        
        internal static string Main {
            get {
                return ResourceManager.GetString("Main", resourceCulture);
            }
        }
        
        internal static string Manual_calibration {
            get {
                return ResourceManager.GetString("Manual_calibration", resourceCulture);
            }
        }
        
        internal static string Max {
            get {
                return ResourceManager.GetString("Max", resourceCulture);
            }
        }
        
        internal static string Measured {
            get {
                return ResourceManager.GetString("Measured", resourceCulture);
            }
        }
        
        internal static string menuUnlockParameters {
            get {
                return ResourceManager.GetString("menuUnlockParameters", resourceCulture);
            }
        }
        
        internal static string Message {
            get {
                return ResourceManager.GetString("Message", resourceCulture);
            }
        }
        
        internal static string Min {
            get {
                return ResourceManager.GetString("Min", resourceCulture);
            }
        }
        
        internal static string Motor_temperature_high {
            get {
                return ResourceManager.GetString("Motor_temperature_high", resourceCulture);
            }
        }
        
        internal static string Must_Restart {
            get {
                return ResourceManager.GetString("Must_Restart", resourceCulture);
            }
        }
        
        internal static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        internal static string New_lock_ID {
            get {
                return ResourceManager.GetString("New_lock_ID", resourceCulture);
            }
        }
        
        internal static string New_User {
            get {
                return ResourceManager.GetString("New_User", resourceCulture);
            }
        }
        
        internal static string No_data {
            get {
                return ResourceManager.GetString("No_data", resourceCulture);
            }
        }
        
        internal static string not_found {
            get {
                return ResourceManager.GetString("not_found", resourceCulture);
            }
        }
        
        internal static string Number {
            get {
                return ResourceManager.GetString("Number", resourceCulture);
            }
        }
        
        internal static string Number_of_starts {
            get {
                return ResourceManager.GetString("Number_of_starts", resourceCulture);
            }
        }
        
        internal static string Off {
            get {
                return ResourceManager.GetString("Off", resourceCulture);
            }
        }
        
        internal static string Offline {
            get {
                return ResourceManager.GetString("Offline", resourceCulture);
            }
        }
        
        internal static string Offset {
            get {
                return ResourceManager.GetString("Offset", resourceCulture);
            }
        }
        
        internal static string On {
            get {
                return ResourceManager.GetString("On", resourceCulture);
            }
        }
        
        internal static string Only_parameters_can_be_saved {
            get {
                return ResourceManager.GetString("Only_parameters_can_be_saved", resourceCulture);
            }
        }
        
        internal static string Operation_mode_not_set {
            get {
                return ResourceManager.GetString("Operation_mode_not_set", resourceCulture);
            }
        }
        
        internal static string Options {
            get {
                return ResourceManager.GetString("Options", resourceCulture);
            }
        }
        
        internal static string out_of_range {
            get {
                return ResourceManager.GetString("out_of_range", resourceCulture);
            }
        }
        
        internal static string Overload {
            get {
                return ResourceManager.GetString("Overload", resourceCulture);
            }
        }
        
        internal static string Overspeed {
            get {
                return ResourceManager.GetString("Overspeed", resourceCulture);
            }
        }
        
        internal static string Parameter_log_empty {
            get {
                return ResourceManager.GetString("Parameter_log_empty", resourceCulture);
            }
        }
        
        internal static string Parameter_log_not_supported {
            get {
                return ResourceManager.GetString("Parameter_log_not_supported", resourceCulture);
            }
        }
        
        internal static string Parameters {
            get {
                return ResourceManager.GetString("Parameters", resourceCulture);
            }
        }
        
        internal static string Parameters_loaded_from_the_device {
            get {
                return ResourceManager.GetString("Parameters_loaded_from_the_device", resourceCulture);
            }
        }
        
        internal static string Parameters_not_matching {
            get {
                return ResourceManager.GetString("Parameters_not_matching", resourceCulture);
            }
        }
        
        internal static string Parameters_saved {
            get {
                return ResourceManager.GetString("Parameters_saved", resourceCulture);
            }
        }
        
        internal static string parametersLocked {
            get {
                return ResourceManager.GetString("parametersLocked", resourceCulture);
            }
        }
        
        internal static string parLogPage {
            get {
                return ResourceManager.GetString("parLogPage", resourceCulture);
            }
        }
        
        internal static string Passed {
            get {
                return ResourceManager.GetString("Passed", resourceCulture);
            }
        }
        
        internal static string Power_to_high {
            get {
                return ResourceManager.GetString("Power_to_high", resourceCulture);
            }
        }
        
        internal static string Read {
            get {
                return ResourceManager.GetString("Read", resourceCulture);
            }
        }
        
        internal static string Read_block {
            get {
                return ResourceManager.GetString("Read_block", resourceCulture);
            }
        }
        
        internal static string Read_data {
            get {
                return ResourceManager.GetString("Read_data", resourceCulture);
            }
        }
        
        internal static string Reading_data {
            get {
                return ResourceManager.GetString("Reading_data", resourceCulture);
            }
        }
        
        internal static string Reading_parameters {
            get {
                return ResourceManager.GetString("Reading_parameters", resourceCulture);
            }
        }
        
        internal static string readParameterChanges {
            get {
                return ResourceManager.GetString("readParameterChanges", resourceCulture);
            }
        }
        
        internal static string Required_version {
            get {
                return ResourceManager.GetString("Required_version", resourceCulture);
            }
        }
        
        internal static string Running_time {
            get {
                return ResourceManager.GetString("Running_time", resourceCulture);
            }
        }
        
        internal static string Samples {
            get {
                return ResourceManager.GetString("Samples", resourceCulture);
            }
        }
        
        internal static string Save_configuration {
            get {
                return ResourceManager.GetString("Save_configuration", resourceCulture);
            }
        }
        
        internal static string Save_parameters {
            get {
                return ResourceManager.GetString("Save_parameters", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap saveIcon {
            get {
                object obj = ResourceManager.GetObject("saveIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap saveIcon1 {
            get {
                object obj = ResourceManager.GetObject("saveIcon1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Scaling {
            get {
                return ResourceManager.GetString("Scaling", resourceCulture);
            }
        }
        
        internal static string Scaling_factor {
            get {
                return ResourceManager.GetString("Scaling_factor", resourceCulture);
            }
        }
        
        internal static string ScalingFactor {
            get {
                return ResourceManager.GetString("ScalingFactor", resourceCulture);
            }
        }
        
        internal static string Setting {
            get {
                return ResourceManager.GetString("Setting", resourceCulture);
            }
        }
        
        internal static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        internal static string Show_all_parameters {
            get {
                return ResourceManager.GetString("Show_all_parameters", resourceCulture);
            }
        }
        
        internal static string Show_TB_SAC_toolbar {
            get {
                return ResourceManager.GetString("Show_TB_SAC_toolbar", resourceCulture);
            }
        }
        
        internal static string Shutting_down_the_application {
            get {
                return ResourceManager.GetString("Shutting_down_the_application", resourceCulture);
            }
        }
        
        internal static string Start {
            get {
                return ResourceManager.GetString("Start", resourceCulture);
            }
        }
        
        internal static string STATUS_INVERTER_0 {
            get {
                return ResourceManager.GetString("STATUS_INVERTER_0", resourceCulture);
            }
        }
        
        internal static string STATUS_INVERTER_1 {
            get {
                return ResourceManager.GetString("STATUS_INVERTER_1", resourceCulture);
            }
        }
        
        internal static string StdDeviation {
            get {
                return ResourceManager.GetString("StdDeviation", resourceCulture);
            }
        }
        
        internal static string StdError {
            get {
                return ResourceManager.GetString("StdError", resourceCulture);
            }
        }
        
        internal static string Stop {
            get {
                return ResourceManager.GetString("Stop", resourceCulture);
            }
        }
        
        internal static string Sure_to_clear_EEPROM {
            get {
                return ResourceManager.GetString("Sure_to_clear_EEPROM", resourceCulture);
            }
        }
        
        internal static string Test_config {
            get {
                return ResourceManager.GetString("Test_config", resourceCulture);
            }
        }
        
        internal static string Tester {
            get {
                return ResourceManager.GetString("Tester", resourceCulture);
            }
        }
        
        internal static string Toolbar_option {
            get {
                return ResourceManager.GetString("Toolbar_option", resourceCulture);
            }
        }
        
        internal static string Tools {
            get {
                return ResourceManager.GetString("Tools", resourceCulture);
            }
        }
        
        internal static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        
        internal static string Unit {
            get {
                return ResourceManager.GetString("Unit", resourceCulture);
            }
        }
        
        internal static string Unknown_ERR_Code {
            get {
                return ResourceManager.GetString("Unknown_ERR_Code", resourceCulture);
            }
        }
        
        internal static string UNLOCK {
            get {
                return ResourceManager.GetString("UNLOCK", resourceCulture);
            }
        }
        
        internal static string UNLOCKED {
            get {
                return ResourceManager.GetString("UNLOCKED", resourceCulture);
            }
        }
        
        internal static string Untitled {
            get {
                return ResourceManager.GetString("Untitled", resourceCulture);
            }
        }
        
        internal static string User {
            get {
                return ResourceManager.GetString("User", resourceCulture);
            }
        }
        
        internal static string Value {
            get {
                return ResourceManager.GetString("Value", resourceCulture);
            }
        }
        
        internal static string Value_too_high {
            get {
                return ResourceManager.GetString("Value_too_high", resourceCulture);
            }
        }
        
        internal static string Value_too_low {
            get {
                return ResourceManager.GetString("Value_too_low", resourceCulture);
            }
        }
        
        internal static string Variable {
            get {
                return ResourceManager.GetString("Variable", resourceCulture);
            }
        }
        
        internal static string Variables {
            get {
                return ResourceManager.GetString("Variables", resourceCulture);
            }
        }
        
        internal static string Variables_loaded_from_the_device {
            get {
                return ResourceManager.GetString("Variables_loaded_from_the_device", resourceCulture);
            }
        }
        
        internal static string Version_is_not_matching {
            get {
                return ResourceManager.GetString("Version_is_not_matching", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap winexplorer {
            get {
                object obj = ResourceManager.GetObject("winexplorer", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Write {
            get {
                return ResourceManager.GetString("Write", resourceCulture);
            }
        }
        
        internal static string Write_block {
            get {
                return ResourceManager.GetString("Write_block", resourceCulture);
            }
        }
        
        internal static string Write_data {
            get {
                return ResourceManager.GetString("Write_data", resourceCulture);
            }
        }
        
        internal static string Write_EEPROM_error {
            get {
                return ResourceManager.GetString("Write_EEPROM_error", resourceCulture);
            }
        }
        
        internal static string Writing_data {
            get {
                return ResourceManager.GetString("Writing_data", resourceCulture);
            }
        }
        
        internal static string Writing_parameters {
            get {
                return ResourceManager.GetString("Writing_parameters", resourceCulture);
            }
        }
    }
}
