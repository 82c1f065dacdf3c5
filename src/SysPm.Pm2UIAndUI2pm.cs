/*
 * Copies settings back and forth between the shared static parameter object `ap` and the setting
 * controls on the main window `mainWin`. The Pm2UI methods read `ap` and fill combo-box selections
 * and text boxes; the UI2pm methods read those controls and write the values back into `ap`. Each
 * Wizard/Main pair of wrappers picks the control instance on either the connect-menu wizard page
 * or the main-menu page and hands it to one shared worker, so both pages use the same mapping.
 * Combo selections are matched as strings: enum settings by their decimal numeric value, on/off
 * flags as "1"/"0", and the antenna options by fixed names such as "Standard" or "UHFC".
 */
using System;
using System.IO.Ports;
using System.Text;

namespace DS60MUApp
{
    internal partial class SysPm
    {
        /// <summary>
        /// Turns a string of hex digit pairs into ASCII text, one byte per pair, parsed in base 16.
        /// For example, "4142" becomes bytes 0x41 and 0x42, which decode to "AB".
        /// </summary>
        private static string binary2String(string hex)
        {
            int len = hex.Length;     //16進数文字列文字数
            byte[] buff = new byte[len / 2]; //バイト配列
            // Steps two characters at a time, so byte i/2 comes from characters i and i+1.
            for (int i = 0; i < len; i += 2)
            {
                buff[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            }
            return Encoding.ASCII.GetString(buff);
        }

        /// <summary>
        /// UI = Pm (AntennaComp)
        /// </summary>
        public static void Pm2UI_AntCompati()
        {
            // The compatibility-address control only exists on the main menu, so this method has
            // no Wizard/Main pair and is called only from Pm2UI_Main.
            DS60MUApp.CTL_Setting.UserControl_MicroUHFCompatible uclMUC = mainWin.page_MainMenu.CTL_AntennaSettings.CTL_AntennaSetting3;

            uclMUC.comboBoxANT0Addr.SelectedValue = ap.wAnt0Addr.ToString();
            // The signed offset is shown as a sign combo plus an unsigned hex text box. For
            // example, -26 selects "-" and shows "1A", while 26 selects "+" and shows "1A".
            // UI2pm_AntCompati rebuilds the signed value from the same two controls.
            int wValue = ap.wAnt0OffAddr;
            if (wValue < 0)
            {
                wValue *= -1;
                uclMUC.comboBoxANT0OffsetSign.SelectedValue = "-";
            }
            else
            {
                uclMUC.comboBoxANT0OffsetSign.SelectedValue = "+";
            }
            // Format "X" gives uppercase hex without a prefix, which matches the base-16 parse in
            // UI2pm_AntCompati.
            uclMUC.textBox0.Text = wValue.ToString("X");

            // Antenna 1 repeats the antenna 0 steps with its own address, offset, sign combo and
            // text box.
            uclMUC.comboBoxANT1Addr.SelectedValue = ap.wAnt1Addr.ToString();
            wValue = ap.wAnt1OffAddr;
            if (wValue < 0)
            {
                wValue *= -1;
                uclMUC.comboBoxANT1OffsetSign.SelectedValue = "-";
            }
            else
            {
                uclMUC.comboBoxANT1OffsetSign.SelectedValue = "+";
            }
            uclMUC.textBox1.Text = wValue.ToString("X");
        }

        /// <summary>
        /// UI = Pm (RS232C)
        /// </summary>
        public static void Pm2UI_WizardRS232C()
        {
            Pm2UI_RS232C(mainWin.page_ConnectMenu.CTL_InitialSetting.WizardRS232C);
        }

        public static void Pm2UI_MainRS232C()
        {
            Pm2UI_RS232C(mainWin.page_MainMenu.CTL_HostCommSettings.CTL_HostSetting1);
        }

        /// <summary>
        /// Each enum is cast to int and turned into its decimal string, because the combo items are
        /// keyed by that string. For example, System.IO.Ports Parity.Even becomes "2" and
        /// Handshake.RequestToSend becomes "2". UI2pm_RS232C reverses this with int.Parse and a
        /// cast back to the enum.
        /// </summary>
        public static void Pm2UI_RS232C(DS60MUApp.CTL_Setting.UserControl_RS232C UCL_232C)
        {
            UCL_232C.comboBox2.SelectedValue = ((int)ap.wDataBits232c).ToString();
            UCL_232C.comboBox3.SelectedValue = ((int)ap.wParity232c).ToString();
            UCL_232C.comboBox4.SelectedValue = ((int)ap.wStopBits232c).ToString();
            UCL_232C.comboBox5.SelectedValue = ((int)ap.wBaudRate232c).ToString();
            UCL_232C.comboBox7.SelectedValue = ((int)ap.wHandshake232c).ToString();
        }

        /// <summary>
        /// UI = Pm (RS422)
        /// </summary>
        public static void Pm2UI_WizardRS422()
        {
            Pm2UI_RS422(mainWin.page_ConnectMenu.CTL_InitialSetting.WizardRS422);
        }

        public static void Pm2UI_MainRS422()
        {
            Pm2UI_RS422(mainWin.page_MainMenu.CTL_HostCommSettings.CTL_HostSetting2);
        }

        /// <summary>
        /// Uses the same numeric-string mapping as Pm2UI_RS232C, plus wire count, termination
        /// resistance and station number. wStationNo is already an int, so it is turned into a
        /// string directly.
        /// </summary>
        public static void Pm2UI_RS422(DS60MUApp.CTL_Setting.UserControl_RS422 UCL_422)
        {
            UCL_422.comboBox2.SelectedValue = ((int)ap.wDataBits422).ToString();
            UCL_422.comboBox3.SelectedValue = ((int)ap.wParity422).ToString();
            UCL_422.comboBox4.SelectedValue = ((int)ap.wStopBits422).ToString();
            UCL_422.comboBox5.SelectedValue = ((int)ap.wBaudRate422).ToString();
            UCL_422.comboBox7.SelectedValue = ((int)ap.wWires422).ToString();
            UCL_422.comboBox8.SelectedValue = ((int)ap.wTR422).ToString();
            UCL_422.comboBox6.SelectedValue = ap.wStationNo.ToString();
        }

        /// <summary>
        /// UI = Pm (Ethernet)
        /// </summary>
        public static void Pm2UI_WizardEthernet()
        {
            Pm2UI_Ethernet(mainWin.page_ConnectMenu.CTL_InitialSetting.WizardEthernet);
        }

        public static void Pm2UI_MainEthernet()
        {
            Pm2UI_Ethernet(mainWin.page_MainMenu.CTL_HostCommSettings.CTL_HostSetting3);
        }

        /// <summary>
        /// Each dotted IPv4 value is split on '.' and its first four parts go into four text boxes.
        /// Every address block has its own try/catch, so a bad value only affects its own boxes and
        /// gets a log line, and the rest of the page is still filled.
        /// </summary>
        public static void Pm2UI_Ethernet(DS60MUApp.CTL_Setting.UserControl_Ethernet UCL_LAN)
        {
            try
            {
                // If the address has fewer than four parts, for example "192.168.0", the boxes up
                // to the missing index are already set when IP[3] throws. The catch then logs the
                // error and the fourth box keeps its old text. A null address throws before any
                // box is set.
                string[] IP = ap.wIPv4Address.Split(new char[] { '.' });
                UCL_LAN.TXT_Station1.Text = IP[0];
                UCL_LAN.TXT_Station2.Text = IP[1];
                UCL_LAN.TXT_Station3.Text = IP[2];
                UCL_LAN.TXT_Station4.Text = IP[3];
            }
            catch (Exception ex)
            {
                log.WriteLine("D,wIPv4Address Error " + ap.wIPv4Address + " " + ex.Message);
            }
            // A null IPv6 address is shown as an empty box rather than being passed to the text
            // box as null.
            UCL_LAN.TXT_Station6.Text = ap.wIPv6Address == null ? "" : ap.wIPv6Address;

            // Boolean flags map to the "1"/"0" combo keys. UI2pm_Ethernet reads them back with
            // int.Parse(...) != 0.
            UCL_LAN.comboBoxED0.SelectedValue = ap.wbIPv4Enable ? "1" : "0";
            try
            {
                string[] IP = ap.wIPv4Subnet.Split(new char[] { '.' });
                UCL_LAN.TXT_MASK1.Text = IP[0];
                UCL_LAN.TXT_MASK2.Text = IP[1];
                UCL_LAN.TXT_MASK3.Text = IP[2];
                UCL_LAN.TXT_MASK4.Text = IP[3];
            }
            catch (Exception ex)
            {
                log.WriteLine("D,wIPv4Subnet Error " + ap.wIPv4Subnet + " " + ex.Message);
            }
            try
            {
                string[] IP = ap.wIPv4DefaultGateWay.Split(new char[] { '.' });
                UCL_LAN.TXT_GW1.Text = IP[0];
                UCL_LAN.TXT_GW2.Text = IP[1];
                UCL_LAN.TXT_GW3.Text = IP[2];
                UCL_LAN.TXT_GW4.Text = IP[3];
            }
            catch (Exception ex)
            {
                log.WriteLine("D,wIPv4DefaultGateWay Error " + ap.wIPv4DefaultGateWay + " " + ex.Message);
            }
            UCL_LAN.comboBoxED1.SelectedValue = ap.wbIPv6Enable ? "1" : "0";
            UCL_LAN.comboBoxRAED1.SelectedValue = ap.wbIPv6RAEnable ? "1" : "0";
            // The prefix length is an int shown as decimal text. UI2pm_Ethernet turns an empty box
            // into "0" before parsing it back.
            UCL_LAN.TXT_PFix.Text = ap.wIPv6PrefixLength.ToString();
            UCL_LAN.TXT_6GW1.Text = ap.wIPv6DefaultGateway == null ? "" : ap.wIPv6DefaultGateway;
            // The two port flags are named after ports 2020 and 2021, and each maps to its own
            // on/off combo.
            UCL_LAN.comboBoxPort0.SelectedValue = ap.wbIPPort2020 ? "1" : "0";
            UCL_LAN.comboBoxPort1.SelectedValue = ap.wbIPPort2021 ? "1" : "0";
        }

        /// <summary>
        /// UI = Pm (Password)
        /// </summary>
        public static void Pm2UI_WizardPassword()
        {
            Pm2UI_Password(mainWin.page_ConnectMenu.CTL_InitialSetting.WizardPassword);
        }

        public static void Pm2UI_MainPassword()
        {
            Pm2UI_Password(mainWin.page_MainMenu.CTL_HostCommSettings.CTL_OtherSetting5);
        }

        /// <summary>
        /// Anything other than true, which here means false, selects "Disabled". The combo is keyed
        /// by these two words, not by "1"/"0".
        /// </summary>
        public static void Pm2UI_Password(DS60MUApp.CTL_Setting.UserControl_Password UCL_PassWd)
        {
            if (ap.wbPasswordEnabled != true)
            {
                UCL_PassWd.comboBoxPWEnable.SelectedValue = "Disabled";
            }
            else
            {
                UCL_PassWd.comboBoxPWEnable.SelectedValue = "Enabled";
            }
        }

        /// <summary>
        /// UI = Pm (Date)
        /// </summary>
        public static void Pm2UI_WizardDate()
        {
            Pm2UI_Date(mainWin.page_ConnectMenu.CTL_InitialSetting.WizardDates);
        }

        public static void Pm2UI_MainDate()
        {
            Pm2UI_Date(mainWin.page_MainMenu.CTL_OtherSettings.CTL_OtherSetting4);
        }

        public static void Pm2UI_Date(DS60MUApp.CTL_Setting.UserControl_Dates UCL_Date)
        {
        }

        /// <summary>
        /// Pm2UI Main Other
        /// </summary>
        public static void Pm2UI_MainOther()
        {
            DS60MUApp.CTL_Setting.UserControl_CommandBytesTimeOut uclTim = mainWin.page_MainMenu.CTL_OtherSettings.CTL_OtherSetting1;
            // Any nonzero timeout counts as enabled, so the combo only shows on/off and not the
            // timeout value itself.
            uclTim.comboBoxTime.SelectedValue = (ap.wCommandByteTimeout != 0 ? "1" : "0");

            DS60MUApp.CTL_Setting.UserControl_TRGRUNActivate uclTRGRUN = mainWin.page_MainMenu.CTL_OtherSettings.CTL_OtherSetting2;
            uclTRGRUN.comboBoxTRG0use.SelectedValue = ap.wbTrg0Active ? "1" : "0";
            uclTRGRUN.comboBoxTRG1use.SelectedValue = ap.wbTrg1Active ? "1" : "0";
            uclTRGRUN.comboBoxRUN.SelectedValue = ap.wbRunActive ? "1" : "0";
        }

        /// <summary>
        /// UI = Pm (Wizard)
        /// </summary>
        public static void Pm2UI_Init()
        {
            Pm2UI_WizardAntBase();
            Pm2UI_WizardAntUHF();
            Pm2UI_WizardRS232C();
            Pm2UI_WizardRS422();
            Pm2UI_WizardEthernet();
            Pm2UI_WizardPassword();
            Pm2UI_WizardDate();
        }

        /// <summary>
        /// UI = Pm (HostComm)
        /// </summary>
        public static void Pm2UI_Main()
        {
            Pm2UI_MainAntBase();
            Pm2UI_MainAntUHF();
            Pm2UI_AntCompati();
            Pm2UI_MainRS232C();
            Pm2UI_MainRS422();
            Pm2UI_MainEthernet();
            Pm2UI_MainPassword();
            Pm2UI_MainDate();
            Pm2UI_MainOther();
        }

        /// <summary>
        /// UI = Pm (Initial + Main)
        /// </summary>
        public static void Pm2UI_InitAndMain()
        {
            Pm2UI_Init();
            Pm2UI_Main();
        }

        /// <summary>
        /// Pm = UI Connect
        /// </summary>
        public static void UI2pm_Connect()
        {
            // A null IsChecked counts as unchecked, because GetValueOrDefault returns false.
            if (mainWin.page_ConnectMenu.CTL_ConnectDS60MU.CHK_AutoConnect.IsChecked.GetValueOrDefault() == true)
            {
                ap.bAutoConnectFlg = true;
                // When the current interface NowIF is known, it becomes the auto-connect target.
                // Otherwise the stored ap.AutoConnect is left as it was.
                if (NowIF != EmConnect.Unknown)
                {
                    ap.AutoConnect = NowIF;
                }
                else if (ap.AutoConnect == EmConnect.Unknown)
                {
                    ap.AutoConnect = EmConnect.Unknown;
                }
            }
            else
            {
                ap.bAutoConnectFlg = false;
            }

            DS60MUApp.CTL_ConnectMenu.UserControl_ConnectRS232C UCL_232 = mainWin.page_ConnectMenu.CTL_ConnectDS60MU.CTL_ConnectRS232C;
            // If no COM port is selected, the last saved port name in ap.sComNo232c is kept
            // instead of being cleared.
            if (UCL_232.comboBox1.SelectedValue != null)
            {
                ap.sComNo232c = UCL_232.comboBox1.SelectedValue.ToString();
            }
            // Unlike the port combo, these combos are read with no null check, so each must have a
            // selection whose value parses as an int.
            string sCmb = UCL_232.comboBox2.SelectedValue.ToString();
            ap.DataBits232c = (EmDataBits)int.Parse(sCmb);

            sCmb = UCL_232.comboBox3.SelectedValue.ToString();
            ap.Parity232c = (Parity)int.Parse(sCmb);

            sCmb = UCL_232.comboBox4.SelectedValue.ToString();
            ap.StopBits232c = (StopBits)int.Parse(sCmb);

            sCmb = UCL_232.comboBox5.SelectedValue.ToString();
            ap.BaudRate232c = (EmBaudRate)int.Parse(sCmb);

            sCmb = UCL_232.comboBox7.SelectedValue.ToString();
            ap.handshake232c = (Handshake)int.Parse(sCmb);

            DS60MUApp.CTL_ConnectMenu.UserControl_ConnectRS422 UCL_422 = mainWin.page_ConnectMenu.CTL_ConnectDS60MU.CTL_ConnectRS422;
            // The RS-422 port name follows the same rule: it is only replaced when a port is
            // selected.
            if (UCL_422.comboBox1.SelectedValue != null)
            {
                ap.sComNo422 = UCL_422.comboBox1.SelectedValue.ToString();
            }
            sCmb = UCL_422.comboBox2.SelectedValue.ToString();
            ap.DataBits422 = (EmDataBits)int.Parse(sCmb);

            sCmb = UCL_422.comboBox3.SelectedValue.ToString();
            ap.Parity422 = (Parity)int.Parse(sCmb);

            sCmb = UCL_422.comboBox4.SelectedValue.ToString();
            ap.StopBits422 = (StopBits)int.Parse(sCmb);

            sCmb = UCL_422.comboBox5.SelectedValue.ToString();
            ap.BaudRate422 = (EmBaudRate)int.Parse(sCmb);

            sCmb = UCL_422.comboBox7.SelectedValue.ToString();
            ap.Wires422 = (Em422Wires)int.Parse(sCmb);

            sCmb = UCL_422.comboBox8.SelectedValue.ToString();
            ap.TR422 = (EmTerminationResistance)int.Parse(sCmb);

            // This handshake comes from comboBox9. The RS-422 settings control read by UI2pm_RS422
            // has no such field.
            sCmb = UCL_422.comboBox9.SelectedValue.ToString();
            ap.handshake422 = (Handshake)int.Parse(sCmb);

            sCmb = UCL_422.comboBox6.SelectedValue.ToString();
            ap.Station422 = int.Parse(sCmb);

            DS60MUApp.CTL_ConnectMenu.UserControl_ConnectIPV4 UCL_IPv4 = mainWin.page_ConnectMenu.CTL_ConnectDS60MU.CTL_ConnectIPV4;
            // The four octet boxes are joined with '.', so empty boxes give an address like "...".
            // The text is stored as typed, without any checking.
            ap.IPv4Address = UCL_IPv4.TXT_Station1.Text + "." + UCL_IPv4.TXT_Station2.Text + "." + UCL_IPv4.TXT_Station3.Text + "." + UCL_IPv4.TXT_Station4.Text;

            sCmb = UCL_IPv4.comboBoxPort.SelectedValue.ToString();
            ap.IPv4Port = (EmEthernetPort)int.Parse(sCmb);

            DS60MUApp.CTL_ConnectMenu.UserControl_ConnectIPV6 UCL_IPv6 = mainWin.page_ConnectMenu.CTL_ConnectDS60MU.CTL_ConnectIPV6;
            // The IPv6 address is taken from a single text box as typed.
            ap.IPv6Address = UCL_IPv6.TXT_Station1.Text;

            sCmb = UCL_IPv6.comboBoxPort.SelectedValue.ToString();
            ap.IPv6Port = (EmEthernetPort)int.Parse(sCmb);
        }

        /// <summary>
        /// Pm = UI (AntBase)
        /// </summary>
        public static void UI2pm_WizardAntBase()
        {
            UI2pm_AntBase(mainWin.page_ConnectMenu.CTL_InitialSetting.WizardAntBase);
        }

        public static void UI2pm_MainAntBase()
        {
            UI2pm_AntBase(mainWin.page_MainMenu.CTL_AntennaSettings.CTL_AntennaSetting1);
        }

        /// <summary>
        /// Reads the operating mode, compatibility host interface, per-antenna device, power
        /// source, mode and interface, and the send and response methods into `ap`. In every switch
        /// the first case shares its body with default, so an unknown value falls back to the first
        /// option listed.
        /// </summary>
        public static void UI2pm_AntBase(DS60MUApp.CTL_Setting.UserControl_StandardSettings WizardAntBase)
        {
            /* ［動作モード］CMB_OperMode */
            string sCmb = WizardAntBase.comboBoxOpeMode.SelectedValue.ToString();
            switch (sCmb)
            {
                case "Standard":        /* スタンダード（Standard mode） */
                default:
                    // The assignment only happens when the value differs; either way wOpeMode ends
                    // up StandardMode for "Standard" or any unexpected value.
                    if (ap.wOpeMode != EmOpeMode.StandardMode)
                    {
                        ap.wOpeMode = EmOpeMode.StandardMode;
                    }
                    break;
                case "Compatibility":   /* コンパチビリティ（Compatibility mode） */
                    if (ap.wOpeMode == EmOpeMode.CompatibilityMode)
                    {
                        break;
                    }
                    ap.wOpeMode = EmOpeMode.CompatibilityMode;
                    break;
            }
            /* ［CMP Host I/F選択］CMB_CompatibilityHost */
            if (WizardAntBase.comboBoxCompatibilityHost.SelectedValue == null)
            {
                sCmb = "RS232C";
            }
            else
            {
                sCmb = WizardAntBase.comboBoxCompatibilityHost.SelectedValue.ToString();
            }
            switch (sCmb)
            {
                case "RS232C":      /* RS-232C */
                default:
                    if (ap.wCMPTIF == EmCMPTIF.RS232C)
                    {
                        break;
                    }
                    ap.wCMPTIF = EmCMPTIF.RS232C;
                    break;
                case "RS422":       /* RS-422A/485 server */
                    if (ap.wCMPTIF == EmCMPTIF.RS422)
                    {
                        break;
                    }
                    ap.wCMPTIF = EmCMPTIF.RS422;
                    break;
            }
            /* ［アンテナ0接続機器］CMB_01 */
            sCmb = WizardAntBase.CMB_01.SelectedValue.ToString();
            // The antenna 0 device must be read before its mode, because the mode default for a
            // missing selection depends on ap.wAnt0.
            switch (sCmb)
            {
                case "None":    /* 未接続（Not connected） */
                default:
                    ap.wAnt0 = EmAntenna.NotConnected;
                    break;
                case "Micro":   /* マイクロ波（Micro） */
                    ap.wAnt0 = EmAntenna.RFIDAntennaMicroWave;
                    break;
                case "UHF":     /* UHF帯 */
                    ap.wAnt0 = EmAntenna.RFIDReaderUHF;
                    break;
            }
            /* ［アンテナ0パワー供給切替］CMB_02 */
            sCmb = WizardAntBase.CMB_02.SelectedValue.ToString();
            switch (sCmb)
            {
                // "Enable" selects external power for antenna 0. "Disable" and any other value
                // select the DS-60MU internal supply.
                case "Disable": /* Disable */
                default:
                    ap.wbExtPwAnt0 = false;            /* DS-60MU内蔵電源 */
                    break;
                case "Enable":  /* Enable */
                    ap.wbExtPwAnt0 = true;             /* 外部電源 */
                    break;
            }
            /* ［アンテナ0モード設定］CMB_03 */
            if (WizardAntBase.CMB_03.SelectedValue == null)
            {
                if (ap.wAnt0 == EmAntenna.RFIDReaderUHF)
                {
                    sCmb = "UHFC";
                }
                else
                {
                    sCmb = "Micro";
                }
            }
            else
            {
                sCmb = WizardAntBase.CMB_03.SelectedValue.ToString();
            }
            switch (sCmb)
            {
                case "Micro":           /* マイクロ波通信 */
                default:
                    ap.wAnt0Mode = EmAntMode.MicrowaveCommunication;
                    break;
                case "UHFC":            /* UHF拡張通信 */
                    ap.wAnt0Mode = EmAntMode.UHFConversionCommunication;
                    break;
                case "UHFD":            /* UHF直接通信 */
                    ap.wAnt0Mode = EmAntMode.UHFDirectCommunication;
                    break;
                case "UHF-Micro":       /* マイクロ波・UHF複合通信 */
                    ap.wAnt0Mode = EmAntMode.MicrowaveUHFCombinedCommunication;
                    break;
            }
            /* ［アンテナ0 通信IF選択］CMB_04 */
            if (WizardAntBase.CMB_04.SelectedValue == null)
            {
                sCmb = "EthPort0";
            }
            else
            {
                sCmb = WizardAntBase.CMB_04.SelectedValue.ToString();
            }
            switch (sCmb)
            {
                case "EthPort0":        /* EthPort0 */
                default:
                    ap.wAnt0UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.EthernetPort0;
                    break;
                case "EthPort1":        /* EthPort1 */
                    ap.wAnt0UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.EthernetPort1;
                    break;
                case "RS232C":          /* RS-232C */
                    ap.wAnt0UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.RS232C;
                    break;
                case "RS422":           /* RS-422 */
                    ap.wAnt0UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.RS422;
                    break;
            }

            /* ［アンテナ1接続機器］ CMB_11 */
            sCmb = WizardAntBase.CMB_11.SelectedValue.ToString();
            // Antenna 1 repeats the antenna 0 steps, with the same order rule: ap.wAnt1 must be
            // set before its mode default is chosen at CMB_13.
            switch (sCmb)
            {
                case "None":    /* 未接続（Not connected） */
                default:
                    ap.wAnt1 = EmAntenna.NotConnected;
                    break;
                case "Micro":   /* マイクロ波（Micro） */
                    ap.wAnt1 = EmAntenna.RFIDAntennaMicroWave;
                    break;
                case "UHF":     /* UHF帯 */
                    ap.wAnt1 = EmAntenna.RFIDReaderUHF;
                    break;
            }
            /* ［アンテナ1パワー供給切替］ CMB_12 */
            sCmb = WizardAntBase.CMB_12.SelectedValue.ToString();
            switch (sCmb)
            {
                case "Disable": /* Disable */
                default:
                    ap.wbExtPwAnt1 = false;            /* DS-60MU内蔵電源 */
                    break;
                case "Enable":  /* Enable */
                    ap.wbExtPwAnt1 = true;             /* 外部電源 */
                    break;
            }
            /* ［アンテナ1モード設定］CMB_13 */
            if (WizardAntBase.CMB_13.SelectedValue == null)
            {
                if (ap.wAnt1 == EmAntenna.RFIDReaderUHF)
                {
                    sCmb = "UHFC";
                }
                else
                {
                    sCmb = "Micro";
                }
            }
            else
            {
                sCmb = WizardAntBase.CMB_13.SelectedValue.ToString();
            }
            switch (sCmb)
            {
                case "Micro":           /* マイクロ波通信 */
                default:
                    ap.wAnt1Mode = EmAntMode.MicrowaveCommunication;
                    break;
                case "UHFC":            /* UHF拡張通信 */
                    ap.wAnt1Mode = EmAntMode.UHFConversionCommunication;
                    break;
                case "UHFD":            /* UHF直接通信 */
                    ap.wAnt1Mode = EmAntMode.UHFDirectCommunication;
                    break;
                case "UHF-Micro":       /* マイクロ波・UHF複合通信 */
                    ap.wAnt1Mode = EmAntMode.MicrowaveUHFCombinedCommunication;
                    break;
            }
            /* ［アンテナ1 通信IF選択］CMB_14 */
            if (WizardAntBase.CMB_14.SelectedValue == null)
            {
                sCmb = "EthPort0";
            }
            else
            {
                sCmb = WizardAntBase.CMB_14.SelectedValue.ToString();
            }
            switch (sCmb)
            {
                case "EthPort0":        /* EthPort0 */
                default:
                    ap.wAnt1UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.EthernetPort0;
                    break;
                case "EthPort1":        /* EthPort1 */
                    ap.wAnt1UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.EthernetPort1;
                    break;
                case "RS232C":          /* RS-232C */
                    ap.wAnt1UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.RS232C;
                    break;
                case "RS422":           /* RS-422 */
                    ap.wAnt1UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.RS422;
                    break;
            }
            /* ［送信方法 */
            sCmb = WizardAntBase.CMB_21.SelectedValue.ToString();
            // The case strings must match the combo keys exactly, including their spelling, or the
            // value falls back to OnDemandExecutionMethod.
            switch (sCmb)
            {
                case "OnDemand":    /* On-demand Execution */
                default:
                    ap.wComMeth = EmComMeth.OnDemandExecutionMethod;
                    break;
                case "CmdRsidence": /* Continuous Command Execution (Reside) */
                    ap.wComMeth = EmComMeth.CommandResidence;
                    break;
                case "CmdRestration":   /* Continuous Command Execution (Regist) */
                    ap.wComMeth = EmComMeth.CommandRegistration;
                    break;
                case "AntennaScan": /* Antenna Scan */
                    ap.wComMeth = EmComMeth.AntennaScan;
                    break;
            }
            /* ［応答方法 */
            sCmb = WizardAntBase.CMB_22.SelectedValue.ToString();
            // Any value other than "Request" gives AutoResponseMethod.
            switch (sCmb)
            {
                case "Auto":    /* 自動応答 */
                default:
                    ap.wRespMeth = EmResponseMethod.AutoResponseMethod;
                    break;
                case "Request": /* 応答要求 */
                    ap.wRespMeth = EmResponseMethod.ResponseRequestMethod;
                    break;
            }
        }

        /// <summary>
        /// Pm = UI (AntUHF)
        /// </summary>
        public static void UI2pm_WizardAntUHF()
        {
            UI2pm_AntUHF(mainWin.page_ConnectMenu.CTL_InitialSetting.WizardAntUHF);
        }

        public static void UI2pm_MainAntUHF()
        {
            UI2pm_AntUHF(mainWin.page_MainMenu.CTL_AntennaSettings.CTL_AntennaSetting2);
        }

        /// <summary>
        /// Reads the serial settings for the UHF link of antenna 0 and antenna 1. Each combo value
        /// is parsed as an int and cast to its enum, mirroring the numeric-string keys used by the
        /// Pm2UI methods.
        /// </summary>
        public static void UI2pm_AntUHF(DS60MUApp.CTL_Setting.UserControl_Antenna WizardAntUHF)
        {
            string sCmb = WizardAntUHF.comboBox1_0.SelectedValue.ToString();
            ap.wDataBitsAnt0 = (EmDataBits)int.Parse(sCmb);

            sCmb = WizardAntUHF.comboBox2_0.SelectedValue.ToString();
            ap.wParityAnt0 = (Parity)int.Parse(sCmb);

            sCmb = WizardAntUHF.comboBox3_0.SelectedValue.ToString();
            ap.wStopBitsAnt0 = (StopBits)int.Parse(sCmb);

            sCmb = WizardAntUHF.comboBox4_0.SelectedValue.ToString();
            ap.wBaudRateAnt0 = (EmBaudRate)int.Parse(sCmb);

            sCmb = WizardAntUHF.comboBox5_0.SelectedValue.ToString();
            // The station number is kept as a plain int, not an enum.
            ap.wStationAnt0 = int.Parse(sCmb);

            sCmb = WizardAntUHF.comboBox1_1.SelectedValue.ToString();
            ap.wDataBitsAnt1 = (EmDataBits)int.Parse(sCmb);

            sCmb = WizardAntUHF.comboBox2_1.SelectedValue.ToString();
            ap.wParityAnt1 = (Parity)int.Parse(sCmb);

            sCmb = WizardAntUHF.comboBox3_1.SelectedValue.ToString();
            ap.wStopBitsAnt1 = (StopBits)int.Parse(sCmb);

            sCmb = WizardAntUHF.comboBox4_1.SelectedValue.ToString();
            ap.wBaudRateAnt1 = (EmBaudRate)int.Parse(sCmb);

            sCmb = WizardAntUHF.comboBox5_1.SelectedValue.ToString();
            ap.wStationAnt1 = int.Parse(sCmb);
        }

        /// <summary>
        /// Pm = UI (AntComp)
        /// </summary>
        public static void UI2pm_AntCompati()
        {
            DS60MUApp.CTL_Setting.UserControl_MicroUHFCompatible uclMUC = mainWin.page_MainMenu.CTL_AntennaSettings.CTL_AntennaSetting3;

            string sCmb = uclMUC.comboBoxANT0Addr.SelectedValue.ToString();
            // The address combo is keyed by the decimal string of wAnt0Addr, as written by
            // Pm2UI_AntCompati.
            ap.wAnt0Addr = int.Parse(sCmb);
            string sTxt = uclMUC.textBox0.Text;
            if (sTxt != "")
            {
                // The text is parsed as base-16. Convert.ToInt32 with base 16 accepts an optional
                // "0x" prefix and throws on other non-hex characters.
                ap.wAnt0OffAddr = Convert.ToInt32(sTxt, 16);
            }
            else
            {
                ap.wAnt0OffAddr = 0;
            }
            sCmb = uclMUC.comboBoxANT0OffsetSign.SelectedValue.ToString();
            // The sign is applied after parsing, so the hex text itself always holds the unsigned
            // value.
            if (sCmb == "-")
            {
                ap.wAnt0OffAddr *= -1;
            }

            sCmb = uclMUC.comboBoxANT1Addr.SelectedValue.ToString();
            ap.wAnt1Addr = int.Parse(sCmb);
            sTxt = uclMUC.textBox1.Text;
            if (sTxt != "")
            {
                ap.wAnt1OffAddr = Convert.ToInt32(sTxt, 16);
            }
            else
            {
                ap.wAnt1OffAddr = 0;
            }
            sCmb = uclMUC.comboBoxANT1OffsetSign.SelectedValue.ToString();
            if (sCmb == "-")
            {
                ap.wAnt1OffAddr *= -1;
            }
        }

        /// <summary>
        /// Pm = UI (RS232C)
        /// </summary>
        public static void UI2pm_WizardRS232C()
        {
            UI2pm_RS232C(mainWin.page_ConnectMenu.CTL_InitialSetting.WizardRS232C);
        }

        public static void UI2pm_MainRS232C()
        {
            UI2pm_RS232C(mainWin.page_MainMenu.CTL_HostCommSettings.CTL_HostSetting1);
        }

        /// <summary>
        /// The inverse of Pm2UI_RS232C: each combo string is parsed as an int and cast to the enum
        /// stored in `ap`.
        /// </summary>
        public static void UI2pm_RS232C(DS60MUApp.CTL_Setting.UserControl_RS232C WizardRS232C)
        {
            string sCmb = WizardRS232C.comboBox2.SelectedValue.ToString();
            ap.wDataBits232c = (EmDataBits)int.Parse(sCmb);

            sCmb = WizardRS232C.comboBox3.SelectedValue.ToString();
            ap.wParity232c = (Parity)int.Parse(sCmb);

            sCmb = WizardRS232C.comboBox4.SelectedValue.ToString();
            ap.wStopBits232c = (StopBits)int.Parse(sCmb);

            sCmb = WizardRS232C.comboBox5.SelectedValue.ToString();
            ap.wBaudRate232c = (EmBaudRate)int.Parse(sCmb);

            sCmb = WizardRS232C.comboBox7.SelectedValue.ToString();
            ap.wHandshake232c = (Handshake)int.Parse(sCmb);
        }

        /// <summary>
        /// Pm = UI (RS422)
        /// </summary>
        public static void UI2pm_WizardRS422()
        {
            UI2pm_RS422(mainWin.page_ConnectMenu.CTL_InitialSetting.WizardRS422);
        }

        public static void UI2pm_MainRS422()
        {
            UI2pm_RS422(mainWin.page_MainMenu.CTL_HostCommSettings.CTL_HostSetting2);
        }

        /// <summary>
        /// The inverse of Pm2UI_RS422, covering the same seven settings and including the station
        /// number wStationNo.
        /// </summary>
        public static void UI2pm_RS422(DS60MUApp.CTL_Setting.UserControl_RS422 WizardRS422)
        {
            string sCmb = WizardRS422.comboBox2.SelectedValue.ToString();
            ap.wDataBits422 = (EmDataBits)int.Parse(sCmb);

            sCmb = WizardRS422.comboBox3.SelectedValue.ToString();
            ap.wParity422 = (Parity)int.Parse(sCmb);

            sCmb = WizardRS422.comboBox4.SelectedValue.ToString();
            ap.wStopBits422 = (StopBits)int.Parse(sCmb);

            sCmb = WizardRS422.comboBox5.SelectedValue.ToString();
            ap.wBaudRate422 = (EmBaudRate)int.Parse(sCmb);

            sCmb = WizardRS422.comboBox7.SelectedValue.ToString();
            ap.wWires422 = (Em422Wires)int.Parse(sCmb);

            sCmb = WizardRS422.comboBox8.SelectedValue.ToString();
            ap.wTR422 = (EmTerminationResistance)int.Parse(sCmb);

            sCmb = WizardRS422.comboBox6.SelectedValue.ToString();
            ap.wStationNo = int.Parse(sCmb);
        }

        /// <summary>
        /// Pm = UI (Ethernet)
        /// </summary>
        public static void UI2pm_WizardEthernet()
        {
            UI2pm_Ethernet(mainWin.page_ConnectMenu.CTL_InitialSetting.WizardEthernet);
        }

        public static void UI2pm_MainEthernet()
        {
            UI2pm_Ethernet(mainWin.page_MainMenu.CTL_HostCommSettings.CTL_HostSetting3);
        }

        public static void UI2pm_Ethernet(DS60MUApp.CTL_Setting.UserControl_Ethernet UCL_LAN)
        {
            // A null text box is set to "" on the control itself before the octets are joined into
            // the stored address string.
            if (UCL_LAN.TXT_Station1.Text == null)
            {
                UCL_LAN.TXT_Station1.Text = "";
            }

            if (UCL_LAN.TXT_Station2.Text == null)
            {
                UCL_LAN.TXT_Station2.Text = "";
            }

            if (UCL_LAN.TXT_Station3.Text == null)
            {
                UCL_LAN.TXT_Station3.Text = "";
            }

            if (UCL_LAN.TXT_Station4.Text == null)
            {
                UCL_LAN.TXT_Station4.Text = "";
            }

            ap.wIPv4Address = UCL_LAN.TXT_Station1.Text + "." + UCL_LAN.TXT_Station2.Text + "." + UCL_LAN.TXT_Station3.Text + "." + UCL_LAN.TXT_Station4.Text;
            ap.wIPv6Address = UCL_LAN.TXT_Station6.Text == null ? "" : UCL_LAN.TXT_Station6.Text;
            string sCmb = UCL_LAN.comboBoxED0.SelectedValue.ToString();
            // The combo key "0" means off and any other number means on.
            ap.wbIPv4Enable = int.Parse(sCmb) != 0;

            if (UCL_LAN.TXT_MASK1.Text == null)
            {
                UCL_LAN.TXT_MASK1.Text = "";
            }

            if (UCL_LAN.TXT_MASK2.Text == null)
            {
                UCL_LAN.TXT_MASK2.Text = "";
            }

            if (UCL_LAN.TXT_MASK3.Text == null)
            {
                UCL_LAN.TXT_MASK3.Text = "";
            }

            if (UCL_LAN.TXT_MASK4.Text == null)
            {
                UCL_LAN.TXT_MASK4.Text = "";
            }
            ap.wIPv4Subnet = UCL_LAN.TXT_MASK1.Text + "." + UCL_LAN.TXT_MASK2.Text + "." + UCL_LAN.TXT_MASK3.Text + "." + UCL_LAN.TXT_MASK4.Text;

            if (UCL_LAN.TXT_GW1.Text == null)
            {
                UCL_LAN.TXT_GW1.Text = "";
            }

            if (UCL_LAN.TXT_GW2.Text == null)
            {
                UCL_LAN.TXT_GW2.Text = "";
            }

            if (UCL_LAN.TXT_GW3.Text == null)
            {
                UCL_LAN.TXT_GW3.Text = "";
            }

            if (UCL_LAN.TXT_GW4.Text == null)
            {
                UCL_LAN.TXT_GW4.Text = "";
            }
            // An empty or null prefix box is replaced with "0" on the control, so int.Parse on
            // that box can succeed. This has to happen before the prefix is read.
            if (UCL_LAN.TXT_PFix.Text == null || UCL_LAN.TXT_PFix.Text == "")
            {
                UCL_LAN.TXT_PFix.Text = "0";
            }
            // The gateway is joined the same way as the address and subnet, after its four boxes
            // are normalized.
            ap.wIPv4DefaultGateWay = UCL_LAN.TXT_GW1.Text + "." + UCL_LAN.TXT_GW2.Text + "." + UCL_LAN.TXT_GW3.Text + "." + UCL_LAN.TXT_GW4.Text;

            sCmb = UCL_LAN.comboBoxED1.SelectedValue.ToString();
            ap.wbIPv6Enable = int.Parse(sCmb) != 0;
            sCmb = UCL_LAN.comboBoxRAED1.SelectedValue.ToString();
            ap.wbIPv6RAEnable = int.Parse(sCmb) != 0;

            // Parses the prefix length as a decimal int. The text is not range-checked, so any
            // integer typed there is stored.
            ap.wIPv6PrefixLength = int.Parse(UCL_LAN.TXT_PFix.Text);
            // A null IPv6 gateway text is stored as "".
            ap.wIPv6DefaultGateway = UCL_LAN.TXT_6GW1.Text == null ? "" : UCL_LAN.TXT_6GW1.Text;

            sCmb = UCL_LAN.comboBoxPort0.SelectedValue.ToString();
            // Port flags use the same "0" = off rule as the other on/off combos.
            ap.wbIPPort2020 = int.Parse(sCmb) != 0;
            sCmb = UCL_LAN.comboBoxPort1.SelectedValue.ToString();
            ap.wbIPPort2021 = int.Parse(sCmb) != 0;
        }
    }
}
