/*
 * Holds one device parameter as a raw fixed-point integer and converts it to and from physical
 * values, where physical = (raw - offset) / scaling_factor and raw = round(physical *
 * scaling_factor + offset). The Value setter parses text in en-US or de-DE style, clamps it to the
 * limits, stores the raw value and decides whether it counts as changed. The text getters format
 * the raw value by type and report out-of-limit values through limited. The Min and Max setters
 * fit each limit into the 16-bit raw range and against the other limit, raising the too-low and
 * too-high events whenever they adjust a value.
 */
using System;

namespace WELNOLIO
{
  internal class TVariable
  {
   /// <summary>
   /// The text getters branch only on COMMENT, HEX, INT, FLOAT and UNSIGNED_FLOAT; every other
   /// member, UINT included, is shown as a rounded integer.
   /// </summary>
   public enum par_type { UINT, INT, FLOAT, COMMENT, HEX, UNSIGNED_FLOAT,
                          FIXED, INTEGER, BOOLEAN,
                          PREPARE_SERIAL_NUMBER, BITMASK, INT_NOT_FLOAT, ADC, UNREGULATED_DAC, TIMER_JUMP,
                          WSN_RD, DELAY, U_REGULATOR, I_REGULATOR, CALIB_FAN, END};
   /* AUXSIGNAL is the END step, which ends a test run */
   public enum conf_type { AUXSIGNAL = par_type.END, CONF1_MUL5 };
   /// <summary>
   /// Passed as the first argument of both limit events, so handlers can tell which variable raised
   /// them.
   /// </summary>
   public double    number=0.0;             /* number of the variable */
   public Int32     address=0;              /* address of the variable */
   private string   name;                   /* name of the variable */
   public double    lower_limit=-1e12;      /* minimum value of the variable */
   public double    upper_limit=1e12;       /* maximum value of the variable */
   private string   unit;                   /* physical unit of the variable */
   public double    scaling_factor=1.0;     /* scaling factor f, phys value p=(raw value - offset) / f */
   public par_type  type=par_type.FLOAT;    /* type of the variable */
   private Int32    access_level;        	  /* access level from 1...n, 1=superuser, 2..n operator level  */
   public bool      limit_value = true;     /* value limited to minimum/maximum */
   public bool      limit_show = true;      /* if false, shows "-" if higher and "_" if lower than minimum/maximum */
   /// <summary>
   /// Rewritten by each text getter and by the Value setter, so it reflects whichever of them ran
   /// last.
   /// </summary>
   public bool      limited = false;        /* value limited, but still allowed */
   private bool     valid=false;            /* contains this value valid data? */
   /// <summary>
   /// The text getters read FLOAT, and INT with bit 15 set, as signed 16-bit numbers; other types
   /// use the stored int as it is.
   /// </summary>
   private int      value_fixedpoint=0;     /* value of the variable, */
   public Int32     offset_fixedpoint=0;    /* offset the raw value before it will be relayed to the user*/
   private string   desc;                   /* description text of the variable */
   /// <summary>
   /// The Value setter sets it when the low 16 bits of the raw value change, or Valid was false,
   /// and the text read before the write was not "?"; otherwise it clears it.
   /// </summary>
   public bool      changedValue = false;   /* value has changed */
   public string    sOldValue = "";         /* save old value string */
   private string   logData;                /* save old value from mc-datalogging */

   public string Number
   {
     get { return number.ToString("###0.00"); }
     set { number = ToDouble(value); }
     }

   public string Address
   {
       // Gives at least two lowercase hex digits, e.g. 10 gives "0x0a" and 300 gives "0x12c".
       get { return "0x" + String.Format("{0:x2}", address); }
       // Base-16 parsing accepts the "0x" prefix the getter writes; text that is not hex or
       // exceeds 0xffff throws.
       set { this.address = Convert.ToUInt16(value, 16); }
       }

   /// <summary>
   /// Compiled out of non-DEBUG builds; frame 1 is the caller, whose file and line are filled only
   /// when debug symbols are present.
   /// </summary>
   [System.Diagnostics.Conditional("DEBUG")]
   public static void DebugPrintTrace()
   {
     var stackTrace = new System.Diagnostics.StackTrace(true);
     var frame = stackTrace.GetFrame(1);
     Console.WriteLine("Trace " + frame.GetMethod().Name + " "+ frame.GetFileName() + ":" + frame.GetFileLineNumber() + "\n");
   }

   /* get Mc-Datalogging data */
   public string LogData
     {
       get { return logData; }
       set { logData = value; }
       }

   /* get status of the variable, check if data read is valid */
   public bool Valid
   {
     get { return valid; }
     set { valid = value; }
     }

   /* Variable name */
   public string Name
   {
     get { return name; }
     set { name = value; }
     }

   /* lower limit */
   public double Min
   {
       get { return lower_limit; }
       // For non-COMMENT types the limit is first fitted into the raw range, from -0x8000 upward,
       // or from 0 for UINT, then kept at or below the current upper limit, with an event for each
       // adjustment. Example: INT, factor 10, offset 0, Min = -5000 gives raw -50000, below
       // -32768, so the limit becomes (int)(-3276.8) = -3276 and ValueTooLowEvent receives -3276.
       set
       {
         double min = -0x8000;
         if ( type == par_type.UINT )  min = 0;
         if (type != par_type.COMMENT)
         {
           double value_temp=value*scaling_factor+offset_fixedpoint;
           if (value_temp < min)
           {
             // A zero factor cannot be inverted, so the limit becomes 1 instead.
             if (scaling_factor != 0) value = (int)((min - offset_fixedpoint) / scaling_factor); else value = 1;
               if (ValueTooLowEvent != null) ValueTooLowEvent(number, value);
               }
           if (value > upper_limit)
           {
             value = upper_limit;
             if (ValueTooHighEvent != null) ValueTooHighEvent(number, value);
             }
           }
         lower_limit = value;
         }
       }

   /* read the upper limit of the variable */
   public double Max
   {
       get { return upper_limit; }
       // Mirrors Min: the raw ceiling is 0x7fff, or 0xffff for UINT and UNSIGNED_FLOAT, and the
       // limit is then kept at or above the current lower limit. Example: UNSIGNED_FLOAT, factor
       // 100, offset 0, Max = 1000 gives raw 100000, above 65535, so the limit becomes 655.35 with
       // a too-high event.
       set
       {
         double max = +0x7fff;
         if (type == par_type.UINT || type == par_type.UNSIGNED_FLOAT) max = 0xffff;
         if (type != par_type.COMMENT)
         {
           double value_temp=value*scaling_factor+offset_fixedpoint;
           if (value_temp > max)
           {
             if (scaling_factor != 0) value = (max - offset_fixedpoint) / scaling_factor; else value = 1;
               if (ValueTooHighEvent != null) ValueTooHighEvent(number, value);
               }
           // Each limit setter clamps against the other limit's current value, so when a new range
           // does not overlap the old one, the order in which Min and Max are set changes the
           // result.
           if (value < lower_limit)
           {
             value = lower_limit;
             if (ValueTooLowEvent != null) ValueTooLowEvent(number, value);
             }
           }
         upper_limit = value;
         }
       }

   /* read the variable type */
   public int Type
   {
       get { return (int)type; }
       // The int is cast without a range check; a number outside par_type is stored and falls into
       // the integer branches of the getters.
       set { type = (TVariable.par_type)value; }
    }

   /* return the value of the variable as double*/
   public double DValue
   {
       get
        {
          // The raw value is read as signed 16-bit, but as unsigned for UINT and UNSIGNED_FLOAT,
          // as the text getters do. Example: raw 0xFF9C, offset 0, f=10 gives -10, or 6543.6
          // unsigned. A zero scaling factor gives infinity or NaN, not an exception.
          int raw = (type == par_type.UINT || type == par_type.UNSIGNED_FLOAT) ? value_fixedpoint : (Int16)value_fixedpoint;
          double val=(raw - offset_fixedpoint) / scaling_factor;
          return val;
          }
       }

   /* read the value of the variable in double precision 4 numbers behind decimal point*/
   public string ValueDoublePrecision
   {
       // Follows the same branches as GetValueStr, but rounds FLOAT and UNSIGNED_FLOAT to four
       // decimals and prints four places, with no factor-dependent rounding. Example: FLOAT raw
       // 0xFF9C, offset 0, factor 3 reads -100 and shows "-33.3333".
       get
       {
         if (type == par_type.COMMENT) return "";
         if (!valid) return "?";
         if (type == par_type.HEX) { return "0x" + String.Format("{0:x4}", value_fixedpoint); }
         string strValue;
         if (type == par_type.INT && (value_fixedpoint & 0x8000) != 0)
         {
           Int16 si = (Int16)value_fixedpoint;
           Int32 v = (int)Math.Round((si - offset_fixedpoint) / scaling_factor);
           limited = false;
           strValue = v.ToString("0");
           if (v > upper_limit)
               {
               if (!limit_show) strValue = "-";
               limited = true;
               } 
           else if (v < lower_limit)
               {
               if (!limit_show) strValue = "_";
               limited = true;
               }
           }
         else
         {
           if (type == par_type.FLOAT)
              {
              double v = (Math.Round(((Int16)value_fixedpoint - offset_fixedpoint) / scaling_factor, 4));
              strValue = v.ToString("#####0.0000");
              limited = false;
              if (v > upper_limit)
                  {
                  if (!limit_show) strValue = "-";
                  limited=true;
                  } 
              else if (v < lower_limit)
                  {
                  if (!limit_show) strValue = "_";
                  limited=true;
                  }
              }
           else if (type == par_type.UNSIGNED_FLOAT)
              {
              double v = (Math.Round((value_fixedpoint - offset_fixedpoint) / scaling_factor, 4));
              strValue = v.ToString("#####0.0000");
              limited = false;
              if (v > upper_limit)
                  {
                  if (!limit_show) strValue = "-";
                  limited=true;
                  } 
              else if (v < lower_limit)
                  {
                  if (!limit_show) strValue = "_";
                  limited=true;
                  }
              }
           else
              {
              Int32 v = (int)Math.Round((value_fixedpoint - offset_fixedpoint) / scaling_factor);
              strValue = v.ToString("0");
              limited = false;
              if (v > upper_limit)
                  {
                  if (!limit_show) strValue = "-";
                  limited=true;
                  } 
              else if (v < lower_limit)
                  {
                  if (!limit_show) strValue = "_";
                  limited = true;
                  }
              }
          }
          return strValue;
          }
       }

   /* convert Value to string */
   public string GetValueStr()
   {
     if (type == par_type.COMMENT) return "";
     if (!valid) return "?";
     if (type == par_type.HEX) {return "0x" + String.Format("{0:x4}", value_fixedpoint); }
     string strValue;
     // Raw 0xFFF6 with offset 0 and factor 1 gives -10 here; an INT without bit 15 set uses the
     // stored int directly in the last branch.
     if ( type == par_type.INT && (value_fixedpoint & 0x8000) !=0)
      {
        Int16 si = (Int16) value_fixedpoint;
        Int32 v=(int)Math.Round((si-offset_fixedpoint) / scaling_factor);
        limited = false;
        strValue = v.ToString("0");
        if (v > upper_limit)
            {
            if (!limit_show) strValue = "-";
            limited=true;
            } 
        else if (v < lower_limit)
            {
            if (!limit_show) strValue = "_";
            limited=true;
            }
        }
     else
       {
       if (type == par_type.FLOAT)
          {
          // Rounded to one decimal but printed with two, e.g. raw 125 with factor 10 gives 12.5
          // and "12.50".
          double v = Math.Round(((Int16)value_fixedpoint - offset_fixedpoint) / scaling_factor, 1);
          strValue = v.ToString("###0.00");
          limited = false;
          if (v > upper_limit)
              {
              if (!limit_show) strValue = "-";
              limited=true;
              } 
          else if (v < lower_limit)
              {
              if (!limit_show) strValue = "_";
              limited=true;
              }
          }
       else if (type == par_type.UNSIGNED_FLOAT)
          {
          double v;
          // A factor of 100 or more keeps two decimals: raw 12345 gives "123.45" with factor 100
          // but "1234.50" with factor 10.
          if(scaling_factor<100)
            v = Math.Round((value_fixedpoint - offset_fixedpoint) / scaling_factor, 1);
          else
            v = Math.Round((value_fixedpoint - offset_fixedpoint) / scaling_factor, 2);

          strValue = v.ToString("###0.00");
          limited=false;
          if (v > upper_limit)
              {
              if (!limit_show) strValue = "-";
              limited=true;
              } 
          else if (v < lower_limit)
              {
              if (!limit_show) strValue = "_";
              limited=true;
              }
          }
          else
          {
          // Math.Round sends halves to the even neighbour, so raw 25 with factor 10 shows "2".
          Int32 v = (int)Math.Round((value_fixedpoint - offset_fixedpoint) / scaling_factor);
          strValue = v.ToString("###0");
          limited = false;
          if (v > upper_limit)
              {
              if (!limit_show) strValue = "-";
              limited=true;
              } 
          else if (v < lower_limit)
              {
              if (!limit_show) strValue = "_";
              limited=true;
              }
          }
        }
        return strValue;
        }

   /* Value to string */
   public string Value
     {
     // Same branches and results as GetValueStr except for the formats, which put a space before
     // the last three integer digits, e.g. an integer type with raw 12345, factor 1 and offset 0
     // shows "12 345"; the setter strips spaces, so this text can be written back.
     get
       {
       if (type == par_type.COMMENT) return "";
       if (!valid) return "?";
       if (type == par_type.HEX) {return "0x" + String.Format("{0:x4}", value_fixedpoint); }
       string strValue;
       if ( type == par_type.INT && (value_fixedpoint & 0x8000) !=0)
        {
        Int16 si = (Int16) value_fixedpoint;
        Int32 v=(int)Math.Round((si-offset_fixedpoint) / scaling_factor);
        limited = false;
        strValue = v.ToString("0");
        if (v > upper_limit)
            {
            if (!limit_show) strValue = "-";
            limited=true;
            } 
        else if (v < lower_limit)
            {
            if (!limit_show) strValue = "_";
            limited=true;
            }
        }
      else
        {
        if (type == par_type.FLOAT)
          {
          double v = Math.Round(((Int16)value_fixedpoint - offset_fixedpoint) / scaling_factor, 1);
          strValue = v.ToString("# ##0.00");
          limited = false;
          if (v > upper_limit)
              {
              if (!limit_show) strValue = "-";
              limited=true;
              } 
          else if (v < lower_limit)
              {
              if (!limit_show) strValue = "_";
              limited=true;
              }
          }
        else if (type == par_type.UNSIGNED_FLOAT)
          {
          double v;
          if(scaling_factor<100)
            v = Math.Round((value_fixedpoint - offset_fixedpoint) / scaling_factor, 1);
          else
            v = Math.Round((value_fixedpoint - offset_fixedpoint) / scaling_factor, 2);
          
          strValue = v.ToString("# ##0.00");
          limited = false;
          if (v > upper_limit)
              {
              if (!limit_show) strValue = "-";
              limited=true;
              } 
          else if (v < lower_limit)
              {
              if (!limit_show) strValue = "_";
              limited = true;
              }
          }
          else
          {
          Int32 v = (int)Math.Round((value_fixedpoint - offset_fixedpoint) / scaling_factor);
          strValue = v.ToString("# ##0");
          limited = false;
          if (v > upper_limit)
              {
              if (!limit_show) strValue = "-";
              limited=true;
              } 
          else if (v < lower_limit)
              {
              if (!limit_show) strValue = "_";
              limited=true;
              }
          }
        }
        return strValue;
        }
        
       // Parses, rounds and clamps the text, reads the old display text, stores the new raw value
       // and then decides whether the change must be sent.
       set
         {
         double dvalue=0;
         if (value == "") value = "0";
         value=value.Replace(" ", "");
         // The later of the two separators is taken as the decimal sign: "1,234.5" and "12.5"
         // parse as en-US, while "1.234,5", "12,5" and text with neither sign parse as de-DE.
         if (value.IndexOf(',') < value.IndexOf('.'))
            {
            try{dvalue = Convert.ToDouble(value, new System.Globalization.CultureInfo("en-US"));}
            catch { dvalue = 0; Valid = false;}
            }
         else
            {
            try{dvalue = Convert.ToDouble(value, new System.Globalization.CultureInfo("de-DE"));}
            catch { dvalue = 0; Valid = false;}
            }
         // After a parse failure, 0 is used and Valid is cleared; for any type but COMMENT the
         // old-text read below then returns "?", so the write is stored but not marked as changed.
         limited = false;
         // Rounding happens before the limit checks, so the checks see the same number that is
         // converted to raw.
         dvalue=Math.Round(dvalue,4);
         
         // Out-of-limit input always sets limited and raises the event, but is replaced by the
         // limit only when limit_value is true; e.g. with upper limit 100, "150" becomes 100 and
         // the event receives 100.
         if (dvalue > upper_limit)
         {
           if (limit_value)
           {
             dvalue = upper_limit;
           }
           limited = true;
           if (ValueTooHighEvent != null) ValueTooHighEvent(number, dvalue);
         }

         if (dvalue < lower_limit)
         {
           if (limit_value)
           {
             dvalue = lower_limit;
           }
           limited = true; 
           if (ValueTooLowEvent != null) ValueTooLowEvent(number, dvalue);
         }

         int iOldValueFixedpoint = value_fixedpoint;
         // Reading Value here runs before the new raw value is stored, and it rewrites limited
         // from the old raw value, so the flag of the new value is kept around it.
         bool newLimited = limited;
         string sOldValueStr = Value;
         limited = newLimited;

         // No 16-bit range check is made here; e.g. 12.34 with factor 100 and offset 0 stores
         // 1234.
         value_fixedpoint = (int)Math.Round(dvalue * scaling_factor + offset_fixedpoint);

         // Only the low 16 bits are compared, so raw values that differ only above bit 15 count as
         // equal; a cleared Valid forces the change path even for an equal value.
         if (((iOldValueFixedpoint & 0xffff) != (0xffff & value_fixedpoint)) || Valid == false)
            {
            // "?" means there was no valid previous value, so such a write is stored without being
            // marked for sending.
            if (sOldValueStr != "?")
                {
                sOldValue = sOldValueStr;
                changedValue = true;  // mark as changed ==> will be sent
                }
            else changedValue = false;
            }
         else
            {
            changedValue = false; // not send more than once
            logData = ""; 
            }
         Valid = true;
         }
       }

   /// <summary>
   /// Direct raw access that bypasses limits, rounding, Valid and changedValue.
   /// </summary>
   public int ValueFixedPoint {
       get { return value_fixedpoint; }
       set { value_fixedpoint = value; }
       }

   /* Scaling factor as string */
   public string ScalingFactor
   {
     get { return scaling_factor.ToString(); }
     set
     {
     if (value.IndexOf('.') > 0 )
       {
       scaling_factor = Convert.ToDouble(value, new System.Globalization.CultureInfo("en-US"));
       }
     else scaling_factor = Convert.ToDouble(value, new System.Globalization.CultureInfo("de-DE"));
     }
     }

   /* Shown Offset as string */
   public string Offset
   {
     get {  return (offset_fixedpoint).ToString();  }
     set
       {
         // Uses the current culture and throws for text outside the Int16 range, -32768 to 32767.
         offset_fixedpoint = Convert.ToInt16(value);
         }
       }

   /* Shown Offset as double */
   public double OffsetDouble
   {
     // Offset in physical units: offset 50 with factor 10 reads 5, and writing 2.5 with factor 10
     // stores 25.
     get {  return (offset_fixedpoint/scaling_factor);  }
     set
       {
         offset_fixedpoint = (int)Math.Round(value*scaling_factor);
         }
       }

   /* Shown Offset as int */
   public int OffsetFixedPoint
   {
        get { return offset_fixedpoint; }
        set { offset_fixedpoint = value; }
        }

   /* physical unit string */
   public string Unit
   {
     get { return unit; }
     set { unit = value; }
     }

   /* access level */
   public int Level
   {
     get { return access_level; }
     set { access_level = value; }
     }

   /* description text */
   public string Description
   {
     get { return desc; }
     set { desc = value; }
     }

   /// <summary>
   /// As in the Value setter, the later of '.' and ',' is the decimal sign, and text with neither
   /// parses as de-DE; empty text gives 0, and parse failures return 0 without an exception.
   /// </summary>
   public static double ToDouble(string value)
   {
     if (value == "") value = "0"; ;
     double dvalue;
     try
       {
       if (value.IndexOf('.') > value.IndexOf(','))
         {
         dvalue = Convert.ToDouble(value, new System.Globalization.CultureInfo("en-US"));
         }
       else dvalue = Convert.ToDouble(value, new System.Globalization.CultureInfo("de-DE"));
       }
     catch { dvalue = 0; }
     return dvalue;
     }

         /// <summary>
         /// Raised by the Min, Max and Value setters with number and the value as it stands after
         /// that setter's clamping; nothing is raised while there is no subscriber.
         /// </summary>
         public event ValueTooLowDelegate ValueTooLowEvent;
         public event ValueTooHighDelegate ValueTooHighEvent;
         public delegate void ValueTooHighDelegate(double idx, double value);
         public delegate void ValueTooLowDelegate(double idx, double value);
     }

  /// <summary>
  /// Type numbers of the rows that carry no device value
  /// </summary>
  static class varTypes
  {
    /// <summary>
    /// Matches what the Type getter returns for COMMENT rows, which show "" in every text getter
    /// and skip the checks in Min and Max.
    /// </summary>
    public const int Lable = (int)TVariable.par_type.COMMENT;
  }
}
