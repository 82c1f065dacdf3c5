/*
 * Queries the station on one antenna port for its response method and stores the answer for that
 * port. The query is bracketed by SMRW0 and SMRW1 commands to the controller. In between, a SCRW
 * read returns either the data or only a header, and in the header-only case a second "?71" query
 * is sent. The reply is cut at fixed offsets to a 14-character field whose third two-character
 * pair holds the method code. Any exception makes the method return false.
 */
using DS60MUComm;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Xml.Xsl;
using static System.Collections.Specialized.BitVector32;
using static System.Net.WebRequestMethods;

namespace DS60MUApp
{
	partial class SysPm
	{
		private async Task<bool> Command_inquire(int antennaPort)
		{
			Encoding sjisEnc = Encoding.GetEncoding("shift_jis");
			bool Ret = true;
			bool smrw1Pending = false;

			// 最大受信バイト数
			int maxReceiveBytes = 500;
			// Stays 0 for a port other than 0 or 1, and such a port stores no method below.
			int stationNo = 0;

			// 応答フォーマット判定のためのキー情報
			if (antennaPort == 0)
			{
				stationNo = rap.wStationAnt0;
			}
			else if (antennaPort == 1)
			{
				stationNo = rap.wStationAnt1;
			}

			try
			{
				// 構成情報要求コマンドの作成
				string strCommand;
				strCommand = "PCcccc0SMRW0"; // 読出し機器(0)、付属機器設定(読出し命令)(SMRW)、ポート(0)
				strCommand += "CKSU\r";

				// データバッファを作成
				byte[] op11 = sjisEnc.GetBytes(strCommand);

				// 送信ログを記録(トレース処理)
				Communication.Comm_InternalCommandSet(op11, strCommand.Length);

				// 送信処理
				var recvData1 = await Communication.Comm_Access_Contoroller(op11, 3000, false);
				// This is set once SMRW0 has gone out, so the catch calls RDWT_Control_Continue
				// for a failure that happens before SMRW1.
				smrw1Pending = true;

				// 異常応答要求コマンドチェック
				if (recvData1[0] == 0x00 && recvData1.Length == 1)
				{
					// A reply of exactly one zero byte counts as an error response. Ret becomes
					// false, but the sequence continues.
					Ret = false;
				}

				// 読出しアクセスコマンドの作成
				strCommand = "PCcccc0SCRW" + antennaPort.ToString() + maxReceiveBytes.ToString("X4"); // 読出し機器(0)、読出し(SCRW)、ポート(port)、最大受信バイト数
				// The port and maximum size are written as text, with the size as four hex digits
				// (500 gives "01F4"). The frame gets a sum check computed from index 3 plus a
				// carriage return, and its length is placed before it as four hex digits.
				var strData = "::" + stationNo.ToString("X") + "0?D0*200000100H";
				var sumCheck = Communication.CalculateSumCheck(strData, 3, strData.Length);
				strData += sumCheck + "\r";
				int dataLength = strData.Length;

				strCommand += dataLength.ToString("X4");
				strCommand += strData;
				strCommand += "CKSU\r"; // サムチェック

				// データバッファを作成
				byte[] op1 = sjisEnc.GetBytes(strCommand);

				// 送信ログを記録(トレース処理)
				Communication.Comm_InternalCommandSet(op1, strCommand.Length);

				// 送信処理
				var recvData2 = await Communication.Comm_Access_Contoroller(op1, 3000, false);

				// 受信データを文字列配列で格納
				var text = sjisEnc.GetString(recvData2, 0, recvData2.Length);

				// 子機から受信したフォーマットバージョンを抽出
				string protcolVer = text.Substring(11, 1) + text.Substring(12, 1);

				// フォーマットバージョン毎の分岐
				switch (protcolVer)
				{
					case "00":
						break;
					case "01":
						break;
					case "02":
						break;
					case "03":
						break;
					case "04":
						break;
					case "05":
						break;
					case "06":
						break;
					case "07":
						break;
					case "08":
						break;
					default:
						break;
				}

				// 受信データの格納
				var receiveData = text.Substring(17, text.Length - 18 - 5); // 挿入されている改行コードを除去

				// 配列に改行区切りで受信データを格納
				var splitData = receiveData.Split(new char[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);

				// 受信ヘッダー
				string expectedHeader = "::" + stationNo.ToString("X") + antennaPort.ToString("X") + "$";
				// For example, station 2 on port 1 gives a header beginning "::21$", followed by
				// its sum check.
				expectedHeader += Communication.CalculateSumCheck(expectedHeader, 3, expectedHeader.Length);

				// Split with RemoveEmptyEntries drops empty lines, so a reply holding only the header
				// has one line and takes the status query branch.
				if (splitData[0] == expectedHeader && splitData.Length > 1)
				{
					// The trimmed reply keeps text from index 17 and drops the last 6 characters,
					// so a 60-character reply yields 37. When data follows the header, the value
					// is the 18 characters of the second line starting at index 19.
					receiveData = splitData[1].Substring(19, 18);
				}
				else if (splitData[0] == expectedHeader && splitData.Length == 1)
				{
					// 状態確認のための読出しアクセスコマンドの作成
					strCommand = "PCcccc0SCRW" + antennaPort.ToString() + maxReceiveBytes.ToString("X4"); // 読出し機器(0)、読出し(SCRW)、ポート(port)、最大受信バイト数
					// For a header-only reply, the first line of the "?71" reply supplies 14
					// characters starting at index 18.
					strData = "::" + stationNo.ToString("X") + antennaPort.ToString() + "?71";
					sumCheck = Communication.CalculateSumCheck(strData, 3, strData.Length);
					strData += sumCheck + "\r";
					dataLength = strData.Length;

					strCommand += dataLength.ToString("X4");
					strCommand += strData;
					strCommand += "CKSU\r"; // サムチェック

					// データバッファを作成
					byte[] op = sjisEnc.GetBytes(strCommand);

					// 送信ログを記録(トレース処理)
					Communication.Comm_InternalCommandSet(op, strCommand.Length);

					// 送信処理
					var recvData3 = await Communication.Comm_Access_Contoroller(op, 3000, false);

					switch (protcolVer)
					{
						case "00":
							break;
						case "01":
							break;
						case "02":
							break;
						case "03":
							break;
						case "04":
							break;
						case "05":
							break;
						case "06":
							break;
						case "07":
							break;
						case "08":
							break;
						default:
							break;
					}

					// 応答データを文字列配列で格納
					text = sjisEnc.GetString(recvData3, 0, recvData3.Length);
					receiveData = text.Substring(17, text.Length - 18 - 5); // 挿入されている改行コードを除去
					splitData = receiveData.Split(new char[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);

					receiveData = splitData[0].Substring(18, 14);
				}
				else
				{
					// A header that does not match returns false here, without sending SMRW1.
					await RDWT_Control_Continue();
					return false;
				}

				// 子機の状態を格納するビットデータ
				Stack<string> st = new Stack<string>();
				// The 7 pairs are pushed in order and popped last first, so the fifth Pop yields
				// pair 2 (characters 4 and 5). For "AABBCCDDEEFFGG", stackData is "CC".
				for (int i = 0; i < 14; i += 2)
				{
					st.Push(receiveData[i].ToString() + receiveData[i + 1].ToString());
				}

				var stackData = "";

				st.Pop();
				st.Pop();
				st.Pop();
				st.Pop();
				stackData = st.Pop(); // レスポンス方式状態
				st.Pop();
				st.Pop();

				// 子機から受信した応答方式種別をPCに格納
				if (antennaPort == 0)
				{
					// Codes other than "00" and "01" leave the stored method unchanged.
					switch (stackData)
					{
						case "00": // 自動応答方式
							rap.wResMethAnt0 = EmResponseMethod.AutoResponseMethod;
							break;
						case "01": // 応答要求方式
							rap.wResMethAnt0 = EmResponseMethod.ResponseRequestMethod;
							break;
						default:
							break;
					}
					ap.wResMethAnt1 = rap.wResMethAnt1;
				}
				else if (antennaPort == 1)
				{
					switch (stackData)
					{
						case "00": // 自動応答方式
							rap.wResMethAnt1 = EmResponseMethod.AutoResponseMethod;
							break;
						case "01": // 応答要求方式
							rap.wResMethAnt1 = EmResponseMethod.ResponseRequestMethod;
							break;
						default:
							break;
					}
					ap.wResMethAnt0 = rap.wResMethAnt0;
				}

				// 構成情報要求コマンドの作成
				strCommand = "PCcccc0SMRW1";
				strCommand += "CKSU\r";

				// データバッファを作成
				op11 = sjisEnc.GetBytes(strCommand);

				// 送信ログを記録(トレース処理)
				Communication.Comm_InternalCommandSet(op11, strCommand.Length);

				// 送信処理
				var recvData4 = await Communication.Comm_Access_Contoroller(op11, 3000, false);
				// This is cleared only after SMRW1 returns, so an exception during that send still
				// triggers RDWT_Control_Continue.
				smrw1Pending = false;

				// 異常応答要求コマンドチェック
				if (recvData4[0] == 0x00 && recvData4.Length == 1)
				{
					Ret = false;
				}

				protcolVer = null;
			}
			catch (Exception)
			{
				// Failures such as a Substring on a short reply end up here.
				Ret = false;
				if (smrw1Pending) await RDWT_Control_Continue();
			}
			return Ret;
		}
	}
}
