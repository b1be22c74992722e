/*
 * Static helpers used across the game: word filtering, reading a save file's encrypted header,
 * character conversion and number-to-Chinese formatting, game-time and rating display strings, and
 * reflection tools that merge, copy or set object fields. The only mutable shared state is the
 * censor word list, which is loaded on first use and then reused. The reflection helpers share a
 * dotted path form such as "Sub.Name": GetStrings produces it, and SetTypeValue (through FillText)
 * consumes it, with numeric segments meaning list indexes.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Assets.USecurity;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using UnityEngine;
using System.Diagnostics;
using rail;

namespace XiaWorld
{
    public static class GameUlt
    {
        /// <summary>
        /// Loaded once from the "CensorWords" text asset by WordCheck, one entry per line, and kept
        /// for the life of the process.
        /// </summary>
        private static List<string> CensorWords;

        /// <summary>
        /// Returns true when s contains banned text. In WG mode the rail SDK's dirty-word filter is
        /// asked first, and then the local list is always checked as well.
        /// </summary>
        public static bool WordCheck(string s)
        {
            // Any exception from the SDK call is swallowed, so a failing SDK falls through to the
            // local list instead of failing the check.
            if (GameWatch.Instance.gmod == GameWatch.GMode.WG)
            {
                try
                {
                    RailDirtyWordsCheckResult checkResult = new RailDirtyWordsCheckResult();
                    RailResult r = rail_api.RailFactory().RailUtils().DirtyWordsFilter(s, true, checkResult);
                    if (checkResult.dirty_type != EnumRailDirtyWordsType.kRailDirtyWordsTypeNone)
                    {
                        return true;
                    }
                }
                catch (System.Exception ex)
                {

                }
            }
            if (CensorWords == null)
            {
                CensorWords = new List<string>();
                var t = Resources.Load<TextAsset>("CensorWords");
                CensorWords.AddRange(t.text.Split('\n'));
            }

            // Plain substring search, so a banned word anywhere inside s counts, including inside
            // a longer word.
            foreach (var w in CensorWords)
            {
                if (s.IndexOf(w) >= 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Reads only the head of a save file without loading the rest. The first 100 bytes are
        /// taken as a text block whose trailing zero bytes are padding; the text is AES-decrypted
        /// with a fixed key into JSON and then deserialized as a SaveHead.
        /// </summary>
        public static SaveMgr.SaveHead GetFileHead(string fileName)
        {
            FileStream fileStream = new FileStream(fileName, FileMode.Open);

            byte[] data = new byte[100];
            fileStream.Read(data, 0, 100);
            string headstr = Encoding.Default.GetString(data);
            // The trailing '\0' padding must be trimmed before decryption, because the decrypt
            // call receives exactly the text that precedes it.
            var h = AES.Decrypt2Str(headstr.TrimEnd('\0'), "<SAVE_KEY>");
            SaveMgr.SaveHead head = JsonConvert.DeserializeObject<SaveMgr.SaveHead>(h);

            fileStream.Close();
            fileStream.Dispose();
            return head;
        }

        /// <summary>
        /// TxtCN and TxtTW are parallel lookup tables: Cn2Tw finds a character's index in the first
        /// table and takes the character at the same index in the second, so the two must stay
        /// aligned position by position.
        /// </summary>
        static String TxtCN = "皑蔼碍爱肮翱袄奥坝罢摆败颁办绊帮绑镑谤剥饱宝报鲍辈贝钡狈备惫绷笔毕毙币闭边编贬变辩辫标鳖别瘪濒滨宾摈饼并拨钵铂驳卜补财参蚕残惭惨灿苍舱仓沧厕侧册测层诧搀掺蝉馋谗缠铲产阐颤场尝长偿肠厂畅钞车彻尘沉陈衬撑称惩诚骋痴迟驰耻齿炽冲虫宠畴踌筹绸丑橱厨锄雏础储触处传疮闯创锤纯绰辞词赐聪葱囱从丛凑蹿窜错达带贷担单郸掸胆惮诞弹当挡党荡档捣岛祷导盗灯邓敌涤递缔颠点垫电淀凋钓调迭谍叠钉顶锭订丢东动栋冻斗犊独读赌镀锻断缎兑队对吨顿钝夺堕鹅额讹恶饿儿尔饵贰发罚阀珐矾钒烦范贩饭访纺飞诽废费纷坟奋愤粪丰枫锋风疯冯缝讽凤肤辐抚辅赋复负讣妇缚该钙盖干杆赶秆赣冈刚钢纲岗皋镐搁鸽阁铬个给龚宫巩贡钩沟苟构购够蛊顾剐挂关观馆惯贯广规硅归龟闺轨诡柜贵刽辊滚锅国过骇韩汉号阂鹤贺横轰鸿红后壶护沪户哗华画划话怀坏欢环还缓换唤痪焕涣黄谎挥辉毁贿秽会烩汇讳诲绘荤浑伙获货祸击机积饥迹讥鸡绩缉极辑级挤几蓟剂济计记际继纪夹荚颊贾钾价驾歼监坚笺间艰缄茧检碱硷拣捡简俭减荐槛鉴践贱见键舰剑饯渐溅涧将浆蒋桨奖讲酱胶浇骄娇搅铰矫侥脚饺缴绞轿较秸阶节茎鲸惊经颈静镜径痉竞净纠厩旧驹举据锯惧剧鹃绢杰洁结诫届紧锦仅谨进晋烬尽劲荆觉决诀绝钧军骏开凯颗壳课垦恳抠库裤夸块侩宽矿旷况亏岿窥馈溃扩阔蜡腊莱来赖蓝栏拦篮阑兰澜谰揽览懒缆烂滥琅捞劳涝乐镭垒类泪篱狸离里鲤礼丽厉励砾历沥隶俩联莲连镰怜涟帘敛脸链恋炼练粮凉两辆谅疗辽镣猎临邻鳞凛赁龄铃凌灵岭领馏刘龙聋咙笼垄拢陇楼娄搂篓芦卢颅庐炉掳卤虏鲁赂禄录陆驴吕铝侣屡缕虑滤绿峦挛孪滦乱抡轮伦仑沦纶论萝罗逻锣箩骡骆络妈玛码蚂马骂吗买麦卖迈脉瞒馒蛮满谩猫锚铆贸么霉没镁门闷们锰梦眯谜弥觅幂绵缅庙灭悯闽鸣铭谬谋亩呐钠纳难挠脑恼闹馁内拟你腻撵捻酿鸟聂啮镊镍柠狞宁拧泞钮纽脓浓农疟诺欧鸥殴呕沤盘庞抛赔喷鹏骗飘频贫苹凭评泼颇扑铺朴谱栖凄脐齐骑岂启气弃讫牵扦钎铅迁签谦钱钳潜浅谴堑枪呛墙蔷强抢锹桥乔侨翘窍窃钦亲寝轻氢倾顷请庆琼穷趋区躯驱龋颧权劝却鹊确让饶扰绕热韧认纫荣绒软锐闰润洒萨鳃赛叁伞丧骚扫涩杀刹纱筛晒删闪陕赡缮墒伤赏烧绍赊摄慑设绅审婶肾渗声绳胜圣师狮湿诗尸时蚀实识驶势适释饰视试寿兽枢输书赎属术树竖数帅双谁税顺说硕烁丝饲耸怂颂讼诵擞苏诉肃虽随绥岁孙损笋缩琐锁獭挞抬台态摊贪瘫滩坛谭谈叹汤烫涛绦讨腾誊锑题体屉条贴铁厅听烃铜统头秃图涂团颓蜕脱鸵驮驼椭洼袜弯湾顽万网韦违围为潍维苇伟伪纬喂谓卫温闻纹稳问瓮挝蜗涡窝卧呜钨乌污诬无芜吴坞雾务误锡牺袭习铣戏细虾辖峡侠狭厦吓锨鲜纤咸贤衔闲显险现献县馅羡宪线厢镶乡详响项萧嚣销晓啸蝎协挟携胁谐写泻谢锌衅兴凶汹锈绣虚嘘须许叙绪续轩悬选癣绚学勋询寻驯训讯逊压鸦鸭哑亚讶阉烟盐严岩颜阎艳厌砚彦谚验鸯杨扬疡阳痒养样瑶摇尧遥窑谣药爷页业叶一医铱颐遗仪彝蚁艺亿忆义诣议谊译异绎荫阴银饮隐樱婴鹰应缨莹萤营荧蝇赢颖哟拥佣痈踊咏涌优忧邮铀犹游诱于舆鱼渔娱与屿语吁御狱誉预驭鸳渊辕园员圆缘远愿约跃钥岳粤悦阅云郧匀陨运蕴酝晕韵杂灾载攒暂赞赃脏凿枣灶责择则泽贼赠扎札轧铡闸栅诈斋债毡盏斩辗崭栈战绽张涨帐账胀赵蛰辙锗这贞针侦诊镇阵挣睁狰争帧症郑证织职执纸志挚掷帜质滞钟终种肿众诌轴皱昼骤猪诸诛烛瞩嘱贮铸筑注驻专砖转赚桩庄装妆壮状锥赘坠缀谆准着浊兹资渍踪综总纵邹诅组钻锕嗳嫒瑷暧霭谙铵鹌媪骜鳌钯呗钣鸨龅鹎贲锛荜哔滗铋筚跸苄缏笾骠飑飙镖镳鳔傧缤槟殡膑镔髌鬓禀饽钹鹁钸骖黪恻锸侪钗冁谄谶蒇忏婵骣觇禅镡伥苌怅阊鲳砗伧谌榇碜龀枨柽铖铛饬鸱铳俦帱雠刍绌蹰钏怆缍鹑辍龊鹚苁骢枞辏撺锉鹾哒鞑骀绐殚赕瘅箪谠砀裆焘镫籴诋谛绨觌镝巅钿癫铫鲷鲽铤铥岽鸫窦渎椟牍笃黩簖怼镦炖趸铎谔垩阏轭锇锷鹗颚颛鳄诶迩铒鸸鲕钫鲂绯镄鲱偾沣凫驸绂绋赙麸鲋鳆钆赅尴擀绀戆睾诰缟锆纥镉颍亘赓绠鲠诟缑觏诂毂钴锢鸪鹄鹘鸹掴诖掼鹳鳏犷匦刿妫桧鲑鳜衮绲鲧埚呙帼椁蝈铪阚绗颉灏颢诃阖蛎黉讧荭闳鲎浒鹕骅桦铧奂缳锾鲩鳇诙荟哕浍缋珲晖诨馄阍钬镬讦诘荠叽哜骥玑觊齑矶羁虿跻霁鲚鲫郏浃铗镓蛲谏缣戋戬睑鹣笕鲣鞯绛缰挢峤鹪鲛疖颌鲒卺荩馑缙赆觐刭泾迳弪胫靓阄鸠鹫讵屦榉飓钜锔窭龃锩镌隽谲珏皲剀垲忾恺铠锴龛闶钪铐骒缂轲钶锞颔龈铿喾郐哙脍狯髋诓诳邝圹纩贶匮蒉愦聩篑阃锟鲲蛴崃徕涞濑赉睐铼癞籁岚榄斓镧褴阆锒唠崂铑铹痨鳓诔缧俪郦坜苈莅蓠呖逦骊缡枥栎轹砺锂鹂疠粝跞雳鲡鳢蔹奁潋琏殓裢裣鲢魉缭钌鹩蔺廪檩辚躏绫棂蛏鲮浏骝绺镏鹨茏泷珑栊胧砻偻蒌喽嵝镂瘘耧蝼髅垆撸噜闾泸渌栌橹轳辂辘氇胪鸬鹭舻鲈脔娈栾鸾銮囵荦猡泺椤脶镙榈褛锊呒唛嬷杩劢缦镘颡鳗麽扪焖懑钔芈谧猕祢渑腼黾缈缪闵缗谟蓦馍殁镆钼铙讷铌鲵辇鲶茑袅陧蘖嗫颟蹑苎咛聍侬哝驽钕傩讴怄瓯蹒疱辔纰罴铍谝骈缥嫔钋镤镨蕲骐绮桤碛颀颃鳍佥荨悭骞缱椠钤嫱樯戗炝锖锵镪羟跄诮谯荞缲硗跷惬锲箧锓揿鲭茕蛱巯赇虮鳅诎岖阒觑鸲诠绻辁铨阕阙悫荛娆桡饪轫嵘蝾缛铷颦蚬飒毵糁缫啬铯穑铩鲨酾讪姗骟钐鳝垧殇觞厍滠畲诜谂渖谥埘莳弑轼贳铈鲥绶摅纾闩铄厮驷缌锶鸶薮馊飕锼谡稣谇荪狲唢睃闼铊鳎钛鲐昙钽锬顸傥饧铴镗韬铽缇鹈阗粜龆鲦恸钭钍抟饨箨鼍娲腽纨绾辋诿帏闱沩涠玮韪炜鲔阌莴龌邬庑怃妩骛鹉鹜饩阋玺觋硖苋莶藓岘猃娴鹇痫蚝籼跹芗饷骧缃飨哓潇骁绡枭箫亵撷绁缬陉荥馐鸺诩顼谖铉镟谑泶鳕埙浔鲟垭娅桠氩厣赝俨兖谳恹闫酽魇餍鼹炀轺鹞鳐靥谒邺晔烨诒呓峄饴怿驿缢轶贻钇镒镱瘗舣铟瘾茔莺萦蓥撄嘤滢潆璎鹦瘿颏罂镛莸铕鱿伛俣谀谕蓣嵛饫阈妪纡觎欤钰鹆鹬龉橼鸢鼋钺郓芸恽愠纭韫殒氲瓒趱錾驵赜啧帻箦谮缯谵诏钊谪辄鹧浈缜桢轸赈祯鸩诤峥钲铮筝骘栉栀轵轾贽鸷蛳絷踬踯觯锺纣绉伫槠铢啭馔颞骓缒诼镯谘缁辎赀眦锱龇鲻偬诹驺鲰镞缵躜鳟讠谫郄勐凼坂垅垴埯埝苘荬荮莜莼菰藁揸吒吣咔咝咴噘噼嚯幞岙嵴彷徼犸狍馀馇馓馕愣憷懔丬溆滟溷漤潴澹甯纟绔绱珉枧桊桉槔橥轱轷赍肷胨飚煳煅熘愍淼砜磙眍钚钷铘铞锃锍锎锏锘锝锪锫锿镅镎镢镥镩镲稆鹋鹛鹱疬疴痖癯裥襁耢颥螨麴鲅鲆鲇鲞鲴鲺鲼鳊鳋鳘鳙鞒鞴齄";
        static String TxtTW = "皚藹礙愛骯翺襖奧壩罷擺敗頒辦絆幫綁鎊謗剝飽寶報鮑輩貝鋇狽備憊繃筆畢斃幣閉邊編貶變辯辮標鱉別癟瀕濱賓擯餅並撥缽鉑駁蔔補財參蠶殘慚慘燦蒼艙倉滄廁側冊測層詫攙摻蟬饞讒纏鏟產闡顫場嘗長償腸廠暢鈔車徹塵沈陳襯撐稱懲誠騁癡遲馳恥齒熾沖蟲寵疇躊籌綢醜櫥廚鋤雛礎儲觸處傳瘡闖創錘純綽辭詞賜聰蔥囪從叢湊躥竄錯達帶貸擔單鄲撣膽憚誕彈當擋黨蕩檔搗島禱導盜燈鄧敵滌遞締顛點墊電澱雕釣調叠諜疊釘頂錠訂丟東動棟凍鬥犢獨讀賭鍍鍛斷緞兌隊對噸頓鈍奪墮鵝額訛惡餓兒爾餌貳發罰閥琺礬釩煩範販飯訪紡飛誹廢費紛墳奮憤糞豐楓鋒風瘋馮縫諷鳳膚輻撫輔賦復負訃婦縛該鈣蓋幹桿趕稈贛岡剛鋼綱崗臯鎬擱鴿閣鉻個給龔宮鞏貢鉤溝茍構購夠蠱顧剮掛關觀館慣貫廣規矽歸龜閨軌詭櫃貴劊輥滾鍋國過駭韓漢號閡鶴賀橫轟鴻紅後壺護滬戶嘩華畫劃話懷壞歡環還緩換喚瘓煥渙黃謊揮輝毀賄穢會燴匯諱誨繪葷渾夥獲貨禍擊機積饑跡譏雞績緝極輯級擠幾薊劑濟計記際繼紀夾莢頰賈鉀價駕殲監堅箋間艱緘繭檢堿鹼揀撿簡儉減薦檻鑒踐賤見鍵艦劍餞漸濺澗將漿蔣槳獎講醬膠澆驕嬌攪鉸矯僥腳餃繳絞轎較稭階節莖鯨驚經頸靜鏡徑痙競凈糾廄舊駒舉據鋸懼劇鵑絹傑潔結誡屆緊錦僅謹進晉燼盡勁荊覺決訣絕鈞軍駿開凱顆殼課墾懇摳庫褲誇塊儈寬礦曠況虧巋窺饋潰擴闊蠟臘萊來賴藍欄攔籃闌蘭瀾讕攬覽懶纜爛濫瑯撈勞澇樂鐳壘類淚籬貍離裏鯉禮麗厲勵礫歷瀝隸倆聯蓮連鐮憐漣簾斂臉鏈戀煉練糧涼兩輛諒療遼鐐獵臨鄰鱗凜賃齡鈴淩靈嶺領餾劉龍聾嚨籠壟攏隴樓婁摟簍蘆盧顱廬爐擄鹵虜魯賂祿錄陸驢呂鋁侶屢縷慮濾綠巒攣孿灤亂掄輪倫侖淪綸論蘿羅邏鑼籮騾駱絡媽瑪碼螞馬罵嗎買麥賣邁脈瞞饅蠻滿謾貓錨鉚貿麽黴沒鎂門悶們錳夢瞇謎彌覓冪綿緬廟滅憫閩鳴銘謬謀畝吶鈉納難撓腦惱鬧餒內擬妳膩攆撚釀鳥聶嚙鑷鎳檸獰寧擰濘鈕紐膿濃農瘧諾歐鷗毆嘔漚盤龐拋賠噴鵬騙飄頻貧蘋憑評潑頗撲鋪樸譜棲淒臍齊騎豈啟氣棄訖牽扡釬鉛遷簽謙錢鉗潛淺譴塹槍嗆墻薔強搶鍬橋喬僑翹竅竊欽親寢輕氫傾頃請慶瓊窮趨區軀驅齲顴權勸卻鵲確讓饒擾繞熱韌認紉榮絨軟銳閏潤灑薩鰓賽三傘喪騷掃澀殺剎紗篩曬刪閃陜贍繕墑傷賞燒紹賒攝懾設紳審嬸腎滲聲繩勝聖師獅濕詩屍時蝕實識駛勢適釋飾視試壽獸樞輸書贖屬術樹豎數帥雙誰稅順說碩爍絲飼聳慫頌訟誦擻蘇訴肅雖隨綏歲孫損筍縮瑣鎖獺撻擡臺態攤貪癱灘壇譚談嘆湯燙濤絳討騰謄銻題體屜條貼鐵廳聽烴銅統頭禿圖塗團頹蛻脫鴕馱駝橢窪襪彎灣頑萬網韋違圍為濰維葦偉偽緯餵謂衛溫聞紋穩問甕撾蝸渦窩臥嗚鎢烏汙誣無蕪吳塢霧務誤錫犧襲習銑戲細蝦轄峽俠狹廈嚇鍁鮮纖鹹賢銜閑顯險現獻縣餡羨憲線廂鑲鄉詳響項蕭囂銷曉嘯蠍協挾攜脅諧寫瀉謝鋅釁興兇洶銹繡虛噓須許敘緒續軒懸選癬絢學勛詢尋馴訓訊遜壓鴉鴨啞亞訝閹煙鹽嚴巖顏閻艷厭硯彥諺驗鴦楊揚瘍陽癢養樣瑤搖堯遙窯謠藥爺頁業葉壹醫銥頤遺儀彜蟻藝億憶義詣議誼譯異繹蔭陰銀飲隱櫻嬰鷹應纓瑩螢營熒蠅贏穎喲擁傭癰踴詠湧優憂郵鈾猶遊誘於輿魚漁娛與嶼語籲禦獄譽預馭鴛淵轅園員圓緣遠願約躍鑰嶽粵悅閱雲鄖勻隕運蘊醞暈韻雜災載攢暫贊贓臟鑿棗竈責擇則澤賊贈紮劄軋鍘閘柵詐齋債氈盞斬輾嶄棧戰綻張漲帳賬脹趙蟄轍鍺這貞針偵診鎮陣掙睜猙爭幀癥鄭證織職執紙誌摯擲幟質滯鐘終種腫眾謅軸皺晝驟豬諸誅燭矚囑貯鑄築註駐專磚轉賺樁莊裝妝壯狀錐贅墜綴諄準著濁茲資漬蹤綜總縱鄒詛組鉆錒噯嬡璦曖靄諳銨鵪媼驁鰲鈀唄鈑鴇齙鵯賁錛蓽嗶潷鉍篳蹕芐緶籩驃颮飆鏢鑣鰾儐繽檳殯臏鑌髕鬢稟餑鈸鵓鈽驂黲惻鍤儕釵囅諂讖蕆懺嬋驏覘禪鐔倀萇悵閶鯧硨傖諶櫬磣齔棖檉鋮鐺飭鴟銃儔幬讎芻絀躕釧愴綞鶉輟齪鶿蓯驄樅輳攛銼鹺噠韃駘紿殫賧癉簞讜碭襠燾鐙糴詆諦綈覿鏑巔鈿癲銚鯛鰈鋌銩崠鶇竇瀆櫝牘篤黷籪懟鐓燉躉鐸諤堊閼軛鋨鍔鶚顎顓鱷誒邇鉺鴯鮞鈁魴緋鐨鯡僨灃鳧駙紱紼賻麩鮒鰒釓賅尷搟紺戇睪誥縞鋯紇鎘潁亙賡綆鯁詬緱覯詁轂鈷錮鴣鵠鶻鴰摑詿摜鸛鰥獷匭劌媯檜鮭鱖袞緄鯀堝咼幗槨蟈鉿闞絎頡灝顥訶闔蠣黌訌葒閎鱟滸鶘驊樺鏵奐繯鍰鯇鰉詼薈噦澮繢琿暉諢餛閽鈥鑊訐詰薺嘰嚌驥璣覬齏磯羈蠆躋霽鱭鯽郟浹鋏鎵蟯諫縑戔戩瞼鶼筧鰹韉絳韁撟嶠鷦鮫癤頜鮚巹藎饉縉贐覲剄涇逕弳脛靚鬮鳩鷲詎屨櫸颶鉅鋦窶齟錈鐫雋譎玨皸剴塏愾愷鎧鍇龕閌鈧銬騍緙軻鈳錁頷齦鏗嚳鄶噲膾獪髖誆誑鄺壙纊貺匱蕢憒聵簣閫錕鯤蠐崍徠淶瀨賚睞錸癩籟嵐欖斕鑭襤閬鋃嘮嶗銠鐒癆鰳誄縲儷酈壢藶蒞蘺嚦邐驪縭櫪櫟轢礪鋰鸝癘糲躒靂鱺鱧蘞奩瀲璉殮褳襝鰱魎繚釕鷯藺廩檁轔躪綾欞蟶鯪瀏騮綹鎦鷚蘢瀧瓏櫳朧礱僂蔞嘍嶁鏤瘺耬螻髏壚擼嚕閭瀘淥櫨櫓轤輅轆氌臚鸕鷺艫鱸臠孌欒鸞鑾圇犖玀濼欏腡鏍櫚褸鋝嘸嘜嬤榪勱縵鏝顙鰻麼捫燜懣鍆羋謐獼禰澠靦黽緲繆閔緡謨驀饃歿鏌鉬鐃訥鈮鯢輦鯰蔦裊隉蘗囁顢躡苧嚀聹儂噥駑釹儺謳慪甌蹣皰轡紕羆鈹諞駢縹嬪釙鏷鐠蘄騏綺榿磧頎頏鰭僉蕁慳騫繾槧鈐嬙檣戧熗錆鏘鏹羥蹌誚譙蕎繰磽蹺愜鍥篋鋟撳鯖煢蛺巰賕蟣鰍詘嶇闃覷鴝詮綣輇銓闋闕愨蕘嬈橈飪軔嶸蠑縟銣顰蜆颯毿糝繅嗇銫穡鎩鯊釃訕姍騸釤鱔坰殤觴厙灄畬詵諗瀋謚塒蒔弒軾貰鈰鰣綬攄紓閂鑠廝駟緦鍶鷥藪餿颼鎪謖穌誶蓀猻嗩脧闥鉈鰨鈦鮐曇鉭錟頇儻餳鐋鏜韜鋱緹鵜闐糶齠鰷慟鈄釷摶飩籜鼉媧膃紈綰輞諉幃闈溈潿瑋韙煒鮪閿萵齷鄔廡憮嫵騖鵡鶩餼鬩璽覡硤莧薟蘚峴獫嫻鷴癇蠔秈躚薌餉驤緗饗嘵瀟驍綃梟簫褻擷紲纈陘滎饈鵂詡頊諼鉉鏇謔澩鱈塤潯鱘埡婭椏氬厴贗儼兗讞懨閆釅魘饜鼴煬軺鷂鰩靨謁鄴曄燁詒囈嶧飴懌驛縊軼貽釔鎰鐿瘞艤銦癮塋鶯縈鎣攖嚶瀅瀠瓔鸚癭頦罌鏞蕕銪魷傴俁諛諭蕷崳飫閾嫗紆覦歟鈺鵒鷸齬櫞鳶黿鉞鄆蕓惲慍紜韞殞氳瓚趲鏨駔賾嘖幘簀譖繒譫詔釗謫輒鷓湞縝楨軫賑禎鴆諍崢鉦錚箏騭櫛梔軹輊贄鷙螄縶躓躑觶鍾紂縐佇櫧銖囀饌顳騅縋諑鐲諮緇輜貲眥錙齜鯔傯諏騶鯫鏃纘躦鱒訁譾郤猛氹阪壟堖垵墊檾蕒葤蓧蒓菇槁摣咤唚哢噝噅撅劈謔襆嶴脊仿僥獁麅餘餷饊饢楞怵懍爿漵灩混濫瀦淡寧糸絝緔瑉梘棬案橰櫫軲軤賫膁腖飈糊煆溜湣渺碸滾瞘鈈鉕鋣銱鋥鋶鐦鐧鍩鍀鍃錇鎄鎇鎿鐝鑥鑹鑔穭鶓鶥鸌癧屙瘂臒襇繈耮顬蟎麯鮁鮃鮎鯗鯝鯴鱝鯿鰠鰵鱅鞽韝齇";
        /// <summary>
        /// Indexed 0 to 10 by Num2BigString; index 10 holds the character for ten.
        /// </summary>
        static String Num2BigStr = "零壹贰叁肆伍陆柒捌玖拾";
        /// <summary>
        /// Converts character by character. A character found in TxtCN is replaced by its
        /// counterpart in TxtTW, and any other character is copied unchanged, so the output has the
        /// same length as the input.
        /// </summary>
        public static string Cn2Tw(string txt)
        {
            string newtxt = string.Empty;
            char n;
            foreach (var txts in txt)
            {
                n = txts;
                int charindex = TxtCN.IndexOf(n);
                if (charindex >= 0)
                {
                    newtxt += TxtTW[charindex];
                }
                else
                {
                    newtxt += n;
                }
            }
            return newtxt;
        }

        /// <summary>
        /// Captures the current call stack with file information and returns one "\r\n"-prefixed
        /// line per frame, giving file name, declaring type, method and line number.
        /// </summary>
        public static string GetStackTrace()
        {
            StackTrace st = new StackTrace(true);
            StackFrame[] sfs = st.GetFrames();
            string str = null;
            for (int i = 0; i < sfs.Length; i++)
            {
                str += string.Format("\r\n FileName={0} fullname={1} function={2} FileLineNumber={3}",
                    sfs[i].GetFileName(), sfs[i].GetMethod().DeclaringType.FullName,
                    sfs[i].GetMethod().Name, sfs[i].GetFileLineNumber());
            }
            return str;
        }

        /// <summary>
        /// Parses txt into one of string, int, float, double or bool. Any other type returns null,
        /// and a malformed number or bool throws from the matching Parse call.
        /// </summary>
        public static object String2Value(string txt, Type type)
        {
            if (type == typeof(string))
            {
                return txt;
            }
            if (type == typeof(int))
            {
                return int.Parse(txt);
            }
            if (type == typeof(float))
            {
                return float.Parse(txt);
            }
            if (type == typeof(double))
            {
                return double.Parse(txt);
            }
            if (type == typeof(bool))
            {
                return bool.Parse(txt);
            }
            return null;
        }

        /// <summary>
        /// Extension form of String2Value: returns def when the untyped conversion produces null,
        /// and otherwise returns the parsed value.
        /// </summary>
        public static T String2Value<T>(this string txt, T def = default(T))
        {
            var t = (T)String2Value(txt, typeof(T));
            if (t == null)
                return def;
            return t;
        }

        /// <summary>
        /// Fills a child definition from its parent. Each non-static field of the child that is
        /// null or holds a sentinel "unset" value (see IsNullValue) takes the parent's value. Param
        /// lists are merged, and other class-typed fields are merged recursively. The child is
        /// modified in place and returned.
        /// </summary>
        public static T InheritClass<T>(T child, T parent, FieldInfo[] fs = null)
        {
            Type type = typeof(T);
            if (fs == null)
                fs = type.GetFields();
            for (int i = 0; i < fs.Length; i++)
            {
                FieldInfo p = fs[i];
                // A field named _Init is never inherited.
                if (p.Name == "_Init")
                    continue;
                if (p.IsStatic)
                    continue;
                var c = p.GetValue(child);
                var b = p.GetValue(parent);
                if (c == null || IsNullValue(c))
                {
                    p.SetValue(child, b);
                }
                else if (p.Name == "Params" && b != null)
                {
                    // Params is checked before the general class case. Parent elements go in
                    // first; then each child element removes any parent element with the same name
                    // and is appended, so the child overrides by name. For example, parent [a, b]
                    // with child [b'] gives [a, b'].
                    XmlElement[] oldps = (XmlElement[])c;
                    XmlElement[] newps = (XmlElement[])b;
                    List<XmlElement> ps = new List<XmlElement>();
                    for (int j = 0; j < newps.Length; j++)
                    {
                        ps.Add(newps[j]);
                    }
                    for (int x = 0; x < oldps.Length; x++)
                    {
                        ps.RemoveAll(delegate (XmlElement xml) { return xml.Name == oldps[x].Name; });
                        ps.Add(oldps[x]);
                    }
                    p.SetValue(child, ps.ToArray());
                }
                else if (p.FieldType.IsClass)
                {
                    // When the parent has no value for this field, a field named _Base on the
                    // field's type is read and used as a fallback parent.
                    if (b == null)
                    {
                        var en = p.FieldType.GetField("_Base");
                        if (en != null)
                        {
                            b = en.GetValue(en);
                        }
                    }
                    // The field list is passed explicitly because T is inferred as object in this
                    // recursive call, and typeof(object) has no fields of its own.
                    if (b != null)
                        p.SetValue(child, InheritClass(c, b, p.FieldType.GetFields()));
                }
            }
            return child;
        }

        /// <summary>
        /// Sentinel test used by InheritClass. An int equal to int.MinValue, a float equal to
        /// float.MinValue, an enum at 0, Color.clear, a type named List* with Count 0, and a zero
        /// Vector2 or Vector3 all count as unset.
        /// </summary>
        static bool IsNullValue(object value)
        {
            Type type = value.GetType();
            if (type == typeof(int))
            {
                return (int)value == int.MinValue;
            }
            else if (type == typeof(float))
            {
                return (float)value == float.MinValue;
            }
            else if (type.IsEnum)
            {
                return (int)value == 0;
            }
            else if (type == typeof(Color))
            {
                return (Color)value == Color.clear;
            }
            else if (type.Name.StartsWith("List"))
            {
                var pinof = type.GetProperty("Count");
                return (int)pinof.GetValue(value, null) == 0;
            }
            else if (type == typeof(Vector2))
            {
                return (Vector2)value == Vector2.zero;
            }
            else if (type == typeof(Vector3))
            {
                return (Vector3)value == Vector3.zero;
            }
            return value == null;
        }

        /// <summary>
        /// Copies member values from one object to another. If the type is marked JsonObject with
        /// OptIn, non-public members are included as well, but only members carrying JsonProperty
        /// are copied. Otherwise all public instance and static fields and properties are copied.
        /// </summary>
        public static void CopyJsonProperty(Type type, object from, object to)
        {
            var needjson = false;
            var attrs = type.GetCustomAttributes(typeof(JsonObjectAttribute), false);
            if (attrs.Length > 0)
            {
                var atr = attrs[0] as JsonObjectAttribute;
                needjson = atr.MemberSerialization == MemberSerialization.OptIn;
            }

            BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public;
            if (needjson)
                bindingFlags |= BindingFlags.NonPublic;

            FieldInfo[] fs = type.GetFields(bindingFlags);
            PropertyInfo[] ps = type.GetProperties(bindingFlags);
            foreach (var f in fs)
            {
                if (needjson)
                {
                    var fsa = f.GetCustomAttributes(typeof(JsonPropertyAttribute), false);
                    if (fsa.Length == 0)
                        continue;
                }
                // Only non-null values are written, so a null in the source never clears a value
                // in the target.
                var v = f.GetValue(from);
                if (v != null)
                {
                    f.SetValue(to, v);
                }
            }

            foreach (var p in ps)
            {
                if (needjson)
                {
                    var psa = p.GetCustomAttributes(typeof(JsonPropertyAttribute), false);
                    if (psa.Length == 0)
                        continue;
                }
                var v = p.GetValue(from, null);
                if (v != null)
                {
                    p.SetValue(to, v, null);
                }
            }
        }

        /// <summary>
        /// True when givenType, one of its interfaces, or any of its base types is a constructed
        /// form of the open generic genericType. For example, List&lt;int&gt; matches
        /// IEnumerable&lt;&gt; through its interfaces.
        /// </summary>
        public static bool IsAssignableToGenericType(Type givenType, Type genericType)
        {
            var interfaceTypes = givenType.GetInterfaces();
            foreach (var it in interfaceTypes)
            {
                if (it.IsGenericType && it.GetGenericTypeDefinition() == genericType)
                    return true;
            }

            if (givenType.IsGenericType && givenType.GetGenericTypeDefinition() == genericType)
                return true;

            // Recursion walks up the base-type chain and stops at a type with no base.
            Type baseType = givenType.BaseType;
            if (baseType == null) return false;

            return IsAssignableToGenericType(baseType, genericType);
        }

        /// <summary>
        /// Null or empty input gives white. A missing leading '#' is added, so both "FF0000" and
        /// "#FF0000" are accepted, which also matches the output of Color2HtmlString.
        /// </summary>
        public static Color HtmlString2Color(string txt)
        {
            if (string.IsNullOrEmpty(txt))
                return Color.white;
            string ntxt = txt;
            if (!txt.StartsWith("#"))
                ntxt = "#" + txt;
            Color c = Color.white;
            ColorUtility.TryParseHtmlString(ntxt, out c);
            return c;
        }

        /// <summary>
        /// Produces RRGGBB hex without '#' and drops alpha.
        /// </summary>
        public static string Color2HtmlString(Color c)
        {
            return ColorUtility.ToHtmlStringRGB(c);
        }

        /// <summary>
        /// Case-sensitive name lookup; Enum.Parse throws on a name that is not defined.
        /// </summary>
        public static T String2Enum<T>(string name)
        {
            T t = (T)Enum.Parse(typeof(T), name);
            return t;
        }

        /// <summary>
        /// Describes when s game seconds from now will be. The code treats a day as 600 seconds and
        /// an hour as 25 seconds. With DaySecond 300: s 200 gives "today at 20", s 400 gives "16
        /// hours later", and s 1300 gives day 2 with sec 100, so hour (300+100)/25 = 16.
        /// </summary>
        public static string Second2String(float s)
        {
            string str = string.Empty;
            //距离明天还有多久
            if (s <= 600f - World.Instance.DaySecond)
            {
                str = string.Format(TFMgr.Get("今天的{0:N0}点"), (World.Instance.DaySecond + s) / 25f);
            }
            //没过一天
            else if (s < 600f)
            {
                str = string.Format(TFMgr.Get("{0:N0}个小时后"), s / 25f);
            }
            //过了 一天
            else
            {
                int day = (int)(s / 600f);
                float sec = s - day * 600f;
                var h = (World.Instance.DaySecond + sec) / 25f;
                // Wraps hours past midnight. For example, DaySecond 550 and sec 100 give 26, which
                // becomes (26/24 - 1) * 24 = 2.
                if (h > 24)
                {
                    h = (h / 24 - (int)(h / 24)) * 24;
                }
                str = string.Format(TFMgr.Get("{0}天后的{1:N0}点"), day, h);
            }
            return str;
        }

        /// <summary>
        /// Below 0.1 a fixed phrase is returned. Otherwise the rate is floored to tenths and capped
        /// at 10: 0.37 gives 3, and any rate of 1 or more gives 10, which is written as "十".
        /// </summary>
        public static string GetRateString(float rate)
        {
            if (rate < 0.1f)
                return TFMgr.Get("微乎其微");
            return string.Format(TFMgr.Get("{0}成"), Num2Chinese(Mathf.Min(10, Mathf.FloorToInt(rate * 10))));
        }
        /// <summary>
        /// Maps how far v lies from b, in steps of offset, onto 0 to 10 with 5 meaning equal. Each
        /// side is capped at 5 steps and rounded up. For example, v 3.5, b 0, offset 1 gives ceil
        /// 3.5 = 4, which returns 9; v -2 gives 5 - 2 = 3.
        /// </summary>
        public static int GetPlusFlag(float v, float b, float offset)
        {
            int n = 0;
            int flag = 1;
            if (v >= b)
            {
                v = v - b;
                n = Mathf.Clamp(Mathf.CeilToInt((v / offset)), 0, 5);

            }
            else
            {
                v = b - v;
                n = Mathf.Clamp(Mathf.CeilToInt((v / offset)), 0, 5);
                flag = -1;
            }
            return n * flag + 5;
        }

        /// <summary>
        /// Turns GetPlusFlag's 0 to 10 scale into up to five green '+' or red '-' signs wrapped in
        /// color tags; exactly 5 returns the localized "none" text.
        /// </summary>
        public static string GetPlusFlagString(float v, float b = 0, float offset = 1)
        {
            int n = GetPlusFlag(v, b, offset);
            if (n == 5)
                return TFMgr.Get("无");
            string color = "#00FF00";
            char c = '+';
            if (n < 5)
            {
                color = "#FF0000";
                c = '-';
                n = 5 - n;
            }
            else
                n -= 5;
            string temp = string.Empty;
            // PadRight on an empty string builds a run of n copies of the sign character.
            temp = temp.PadRight(n, c);
            return string.Format("[color={0}]{1}[/color]", color, temp);
        }

        /// <summary>
        /// num must be 0 to 10, or the index is out of range.
        /// </summary>
        public static string Num2BigString(int num)
        {
            return Num2BigStr[num].ToString();
        }

        /// <summary>
        /// Writes each decimal digit separately, with no place words: 305 becomes three characters
        /// for 3, 0 and 5.
        /// </summary>
        public static string Nums2BigString(int number)
        {
            string newtxt = string.Empty;
            char n;
            foreach (var txts in number.ToString())
            {
                n = txts;
                int charindex = int.Parse(n.ToString());
                newtxt += Num2BigString(charindex);
            }
            return newtxt;
        }

        /// <summary>
        /// Recursive: writes the leading digit, its place word chosen from the digit count, then
        /// the remainder. 25 gives "二十" followed by "五". 105 gives "一百" and then rest 5; because
        /// "5" is shorter than the two digits that followed the leading one, "零" is inserted,
        /// giving "一百零五". 10 is special-cased to "十".
        /// </summary>
        public static string Num2Chinese(int number)
        {
            if (number == 10)
                return "十";
            string chineseNumber = string.Empty;
            string z = number.ToString();
            switch (z.Substring(0, 1))
            {
                case "1":
                    chineseNumber = "一";
                    break;
                case "2":
                    chineseNumber = "二";
                    break;
                case "3":
                    chineseNumber = "三";
                    break;
                case "4":
                    chineseNumber = "四";
                    break;
                case "5":
                    chineseNumber = "五";
                    break;
                case "6":
                    chineseNumber = "六";
                    break;
                case "7":
                    chineseNumber = "七";
                    break;
                case "8":
                    chineseNumber = "八";
                    break;
                case "9":
                    chineseNumber = "九";
                    break;
                default:
                    chineseNumber = "零";
                    break;
            }
            // Lengths 6 and 7 reuse the ten and hundred words, and lengths above 7 get no place
            // word.
            if (z.Length > 1)
            {
                switch (z.Length)
                {
                    case 2:
                    case 6:
                        chineseNumber += "十";
                        break;
                    case 3:
                    case 7:
                        chineseNumber += "百";
                        break;
                    case 4:
                        chineseNumber += "千";
                        break;
                    case 5:
                        chineseNumber += "万";
                        break;
                    default:
                        chineseNumber += "";
                        break;
                }
                int rest = int.Parse(z.Substring(1, z.Length - 1));
                if (rest != 0)
                {
                    // Inserts a single "零" when the remainder lost leading zeros, marking the
                    // skipped places.
                    if (rest.ToString().Length < z.Length - 1)
                        chineseNumber += "零";
                    chineseNumber += Num2Chinese(rest);
                }
            }
            return chineseNumber;
        }
        /// <summary>
        /// Walks a dotted path from obj and assigns value at its end. A numeric segment calls the
        /// type's indexer (get_Item), and other intermediate segments follow public fields. The
        /// final segment is set as a field, or else as a property, and a failed lookup is only
        /// logged.
        /// </summary>
        static void SetTypeValue(Type type, object obj, string name, object value)
        {
            var names = name.Split('.');
            var n = type;
            object o = obj;
            for (int i = 0; i < names.Length; i++)
            {
                var txt = names[i];
                if (i == names.Length - 1)
                {
                    var pi = n.GetField(txt);
                    if (pi != null)
                    {
                        pi.SetValue(o, value);
                    }
                    else
                    {
                        var f = n.GetProperty(txt);
                        if (f != null)
                        {
                            f.SetValue(o, value, null);
                        }
                        else
                        {
                            KLog.Err("cant find {0} in {1}", txt, n.Name);
                        }
                    }
                }
                else
                {
                    // For example, "Items.2.Name" follows field Items, takes element 2 through the
                    // indexer, then sets Name on that element.
                    int t = -1;
                    if (int.TryParse(txt, out t))
                    {
                        var m = n.GetMethod("get_Item");
                        o = m.Invoke(o, new object[] { t });
                        n = o.GetType();
                    }
                    else
                    {
                        var f = n.GetField(txt);
                        if (f != null)
                        {
                            n = f.FieldType;
                            o = f.GetValue(o);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 测试中文
        /// </summary>
        public static void XmlTest<T>(T def) where T : class
        {
            Type type = typeof(T);
            List<string> pn = GetStrings(type, def);
        }

        /// <summary>
        /// True when any character falls in the range from 一 to 龻.
        /// </summary>
        public static bool IsChinese(string input)
        {
            if (string.IsNullOrEmpty(input))
                return false;
            //判断是否包含汉字
            string pattern = "[一-龻]";
            return Regex.IsMatch(input, pattern);
        }

        /// <summary>
        /// Recursively collects the dotted paths of public string fields holding Chinese text,
        /// descending into non-null class-typed fields, in the same path form that SetTypeValue
        /// accepts.
        /// </summary>
        static List<string> GetStrings(Type type, object obj)
        {
            List<string> tn = new List<string>();
            FieldInfo[] fs = type.GetFields();
            foreach (var p in fs)
            {
                if (p.FieldType == typeof(string))
                {
                    string tt = (string)p.GetValue(obj);
                    if (IsChinese(tt))
                        tn.Add(p.Name);
                }
                else if (p.FieldType.IsClass)
                {
                    var o = p.GetValue(obj);
                    if (o != null)
                    {
                        List<string> tl = GetStrings(p.FieldType, o);
                        foreach (var s in tl)
                        {
                            tn.Add(p.Name + "." + s);
                        }
                    }
                }
            }
            return tn;
        }

        /// <summary>
        /// Each param's element name is used as the path and its first child's value as the text.
        /// Errors are logged per param, so one bad path does not stop the remaining params from
        /// being filled.
        /// </summary>
        public static void FillText<T>(T def, XmlText text) where T : class
        {
            Type type = typeof(T);
            foreach (var p in text.Params)
            {
                try
                {
                    SetTypeValue(type, def, p.Name, p.FirstChild.Value);
                }
                catch (Exception ex)
                {
                    KLog.Err(ex.ToString());
                }
            }
        }
        static void FillValue(FieldInfo P, XmlElement xml, object def)
        {
            foreach (XmlElement ce in xml.ChildNodes)
            {
                if (!ce.HasChildNodes)
                {
                    var pi = P.GetValue(def).GetType();
                    if (pi != null)
                    {
                    }
                    else
                    {
                        KLog.Err("cant find:" + ce.Name);
                    }
                }
                else
                {

                }
            }
        }
    }
}
