/*
 * Runs RuleManger.Validate for single screens and ports against a prepared AppInfo, swapped into
 * SysPm.rap for each call. Each test starts from NewRap and changes one setting: antenna kind,
 * antenna mode, communication method or response method. It then checks that the screen flips
 * between allowed and refused.
 */
using Xunit;

namespace DS60MUApp.Tests
{
    // 埋め込みの Rules.csv を RuleManger で読み、各画面の可否判定を確かめる
    public class RuleTests
    {
        // オンデマンド実行・自動応答、両ポート未接続の rap を作る
        private static AppInfo NewRap()
        {
            AppInfo rap = new AppInfo();
            rap.wComMeth = EmComMeth.OnDemandExecutionMethod;
            rap.wRespMeth = EmResponseMethod.AutoResponseMethod;
            rap.rbANTCN0 = EmANTCN.NoConnection;
            rap.rbANTCN1 = EmANTCN.NoConnection;
            return rap;
        }

        private static bool Validate(string func, string port, AppInfo rap)
        {
            // Validate reads the global SysPm.rap, so it is swapped in here and restored in
            // finally, even when Validate throws.
            AppInfo saved = SysPm.rap;
            SysPm.rap = rap;
            try
            {
                return new RuleManger().Validate(func, port);
            }
            finally { SysPm.rap = saved; }
        }

        [Fact]
        public void PgNeedsAConnectedAntennaInAControllerMode()
        {
            AppInfo rap = NewRap();
            rap.rbANTCN1 = EmANTCN.UHF;
            rap.wAnt1Mode = EmAntMode.UHFConversionCommunication;
            Assert.True(Validate("PG", "1", rap));
            Assert.False(Validate("PG", "0", rap));     // ポート0は未接続

            // The same connected port with direct communication is refused, so PG depends on the
            // mode and not only on the connection.
            rap.wAnt1Mode = EmAntMode.UHFDirectCommunication;
            Assert.False(Validate("PG", "1", rap));
        }

        [Fact]
        public void EpcWriteNeedsAUhfReaderWriter()
        {
            AppInfo rap = NewRap();
            rap.rbANTCN0 = EmANTCN.UHF;
            rap.wAnt0Mode = EmAntMode.MicrowaveUHFCombinedCommunication;
            Assert.True(Validate("EPCWrite", "0", rap));

            // Only the response method changes; with the response-request method, EPC writing is
            // refused.
            rap.wRespMeth = EmResponseMethod.ResponseRequestMethod;
            Assert.False(Validate("EPCWrite", "0", rap));

            // A fresh rap with a microwave antenna in microwave mode is refused too.
            rap = NewRap();
            rap.rbANTCN0 = EmANTCN.MicroWave;
            rap.wAnt0Mode = EmAntMode.MicrowaveCommunication;
            Assert.False(Validate("EPCWrite", "0", rap));
        }

        [Fact]
        public void TagAccessTestNeedsAMicrowaveAntenna()
        {
            AppInfo rap = NewRap();
            rap.rbANTCN1 = EmANTCN.MicroWave;
            rap.wAnt1Mode = EmAntMode.MicrowaveCommunication;
            Assert.True(Validate("TagAccessTest", "1", rap));

            // Switching port 1 to combined microwave/UHF mode refuses the tag access test, even
            // with a microwave antenna connected.
            rap.wAnt1Mode = EmAntMode.MicrowaveUHFCombinedCommunication;
            Assert.False(Validate("TagAccessTest", "1", rap));
        }

        [Fact]
        public void TagBackupRestoreIsRefusedOnUhfAndOutsideOnDemand()
        {
            AppInfo rap = NewRap();
            rap.rbANTCN0 = EmANTCN.MicroWave;
            rap.wAnt0Mode = EmAntMode.MicrowaveCommunication;
            Assert.True(Validate("TagBackupRestore", "0", rap));

            // Antenna-scan communication refuses backup/restore, even with the same microwave
            // setup that passed above.
            rap.wComMeth = EmComMeth.AntennaScan;
            Assert.False(Validate("TagBackupRestore", "0", rap));

            rap = NewRap();
            rap.rbANTCN0 = EmANTCN.UHF;
            rap.wAnt0Mode = EmAntMode.UHFConversionCommunication;
            Assert.False(Validate("TagBackupRestore", "0", rap));
        }
    }
}
