#!/usr/bin/env bash
# Builds POSMySQL, serves the site with ./start.sh and checks each job of the payment-type page over HTTP.
cd "$(dirname "$0")/.." || exit 1
dotnet build src/POSMySQL >/dev/null || { echo "build failed"; exit 1; }
mkdir -p var
./start.sh >var/test.log 2>&1 &
server=$!
trap 'kill $server; wait' EXIT
page=http://127.0.0.1:8080/Preferences/manage_paymenttype.aspx
for i in {1..120}; do curl -sf -o /dev/null $page && break; sleep 1; done
sql() { mariadb -S var/mysql.sock -uroot pos -e "$1"; }
pass=0 fail=0
check() { if [ "$1" = "$2" ]; then pass=$((pass + 1)); else fail=$((fail + 1)); echo "FAIL $3: got '$1', want '$2'"; fi; }
has() { grep -cF -- "$1" <<<"$body"; }
row() { sed 's/<tr>/\n/g' <<<"$body" | grep "^<td style=\"text-align:center;\">$1</td>"; }
td='<td style="text-align:center;">'

sql "DELETE FROM PayType; DELETE FROM PayTypeGroup; DELETE FROM EDC_TypeName;"
body=$(curl -s $page)
check "$(has '<td colspan="17" align="center">-</td>')" 1 "empty list row"
check "$(has spCancanConfig)" 0 "Cancan span without EDCType 110"

sql "INSERT INTO PayTypeGroup VALUES (1, 1, 'Cash Group'), (1, 2, 'Other Language Group'), (2, 1, 'Cards & Gifts');
INSERT INTO EDC_TypeName VALUES (5, 'Old EDC', 1), (110, 'Cancan', 0);
INSERT INTO PayType (TypeID, PayTypeCode, PayType, PayTypeGroupID, DisplayName, PrepaidDiscountPercent, IsVAT, ConvertPayTypeTo, EDCType) VALUES
(1, 'CA', 'Cash', 1, 'Cash Display', 1234.5, 1, 0, 0), (2, 'CR', 'Credit', 1, 'Credit', 0, 0, 0, 0),
(3, 'CP', 'Coupon', 1, 'Coupon', 0, 0, 1, 0), (4, 'OLD', 'Hidden', 1, 'Hidden', 0, 0, 0, 5), (5, 'CC', 'Cancan', 1, 'Cancan', 0, 0, 0, 110), (6, 'G<1>', 'Gift & Go', 2, '<Gift>', 0, 0, 6, 0);"
body=$(curl -s $page)
check "$(row 1 | grep -cF "<td>Cash Group</td>")" 1 "group name in LangID 1"
check "$(has 'Other Language Group')" 0 "group name of another language"
check "$(row 1 | grep -cF "1,234.50 %</td>${td}Yes</td>${td}No</td>")" 1 "discount format, Yes and No"
check "$(row 3 | grep -cF "${td}Cash Display</td>")" 1 "converted pay type"
check "$(row 1 | grep -cF "${td}-</td>${td}No</td>")" 1 "no conversion"
check "$(row 6 | grep -F '<td>G&lt;1&gt;</td><td style="width:170px;">Gift &amp; Go</td><td>Cards &amp; Gifts</td><td style="width:250px;">&lt;Gift&gt;</td>' |
    grep -cF "${td}&lt;Gift&gt;</td>${td}No</td>")" 1 "names shown as text"
check "$(has '>Hidden<')" 0 "pay type of a deleted EDC type"
check "$(row 2 | grep -cF '<td style="text-align:center; width:40px;">-</td>')" 1 "no delete link for TypeID 2"
check "$(row 3 | grep -cF "DeleteConfirm('manage_paymenttype.aspx?action=delete&paytypeid=3')")" 1 "delete link"
check "$(has 'id="spCancanConfig"')" 1 "Cancan span with EDCType 110"

check "$(curl -s -o /dev/null -w '%{http_code} %{redirect_url}' "$page?action=delete&paytypeid=3")" "302 $page" "delete redirect"
body=$(curl -s $page)
check "$(row 3 | wc -l) $(row 5 | wc -l)" "0 1" "deleted row gone, others stay"

field() { grep -o "id=\"$1\" value=\"[^\"]*" <<<"$body" | cut -d'"' -f4; }
check "$(curl -s -o /dev/null -w '%{http_code} %{redirect_url}' --data-urlencode "__VIEWSTATE=$(field __VIEWSTATE)" \
    --data-urlencode "__EVENTVALIDATION=$(field __EVENTVALIDATION)" -d btnaddpaymenttype=Add $page)" \
    "302 http://127.0.0.1:8080/Preferences/edit_paymenttype.aspx?action=add" "add button"

echo "$pass passed, $fail failed"
[ $fail = 0 ]
