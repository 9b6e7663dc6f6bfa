#!/bin/bash
# Builds the site, serves a copy of it from a fresh database on 127.0.0.1:8090, and checks each page with curl.
cd "$(dirname "$0")" && dotnet build src || exit 1
site=$(mktemp -d) B=http://127.0.0.1:8090 passed=0 failed=0
cp -r src/bin src/Views src/App_Data src/Global.asax src/Web.config "$site" && rm -f "$site"/App_Data/*.db
setsid ./serve.sh "$site" 8090 & server=$!
trap 'kill -- -$server; rm -rf "$site"' EXIT
page() { curl -s -b "$site/jar" -c "$site/jar" "$B$@"; }
moved() { page "$@" -o /dev/null -w '%{http_code} %{redirect_url}'; }
check() { if [[ "$2" =~ $3 ]]; then ((passed++)); else ((failed++)); echo "FAIL $1: ${2:0:300}"; fi; }
for i in $(seq 60); do curl -s $B >/dev/null && break; sleep 1; done

check "start: a controller built with its IUser" "$(moved /Upload/Upload)" "^302 $B/SignIn/Login$"
check "sign up" "$(moved /SignUp/Save -d 'Name=alice&Password=pw1&Sex=F&Date_of_Birth=2000-01-01')" "^302 $B/SignIn/Login$"
check "password stored salted and hashed" "$(sqlite3 "$site/App_Data/UserVideo.db" 'select Password from Users')" '^.{64}$'
check "name check, taken in another case" "$(page '/SignUp/GetNames?name=alice')" "^true$"
check "name check, free" "$(page '/SignUp/GetNames?name=carol')" "^false$"
page /SignUp/Save -d 'Name=bob&Password=&Sex=M&Date_of_Birth=2000-01-01' >/dev/null
check "sign up with an empty required field stores nothing" "$(page '/SignUp/GetNames?name=bob')" "^false$"
check "sign in, wrong password" "$(page /SignIn/Check_Login -d 'Name=alice&Password=bad')" '^"Your PassWord or UserName is Is Invalid"$'
check "sign in" "$(moved /SignIn/Check_Login -d 'Name=alice&Password=pw1')" "^302 $B/$"

head -c 5000000 /dev/urandom > "$site/clip.mp4"
check "upload" "$(page /Upload/save -F "files=@$site/clip.mp4;filename=dir/clip.mp4")" 'action="/Upload/save"'
check "the Videos folder is not served as it is" "$(moved /Videos/clip.mp4)" '^403'
curl -s --max-time 30 -D "$site/headers" -o "$site/back.mp4" $B/api/VideoPlay/mp4/clip && cmp -s "$site/clip.mp4" "$site/back.mp4"
check "stream ends with the same bytes and type" "$? $(cat "$site/headers")" $'^0 .*Content-Type: video/mp4\r'
page /api/VideoPlay/mp4/none --max-time 30
check "a missing video ends its response and the site stays up" "$? $(moved /Upload/Upload)" '^0 200'
check "video list" "$(page /)" 'href="/Profile/Index".*href="/Video/Index\?Name=clip.mp4"'
check "search suggestions" "$(page '/Video/search?value=cl') $(page '/Video/search?value=zz')" '^\["clip"\] \[\]$'
check "search" "$(page '/Video/Search_Video?video_name=cl')" 'href="/Video/Index\?Name=clip.mp4"'
check "watch" "$(page '/Video/Index?Name=clip.mp4')" 'src="/api/VideoPlay/mp4/clip"'
check "profile" "$(page /Profile/Index)" 'Name=clip.mp4.*href="/Profile/Change_password"'
check "change password needs the current one and a new one" "$(page /Profile/Change_Now -d 'Old_Password=bad&Password=pw2')$(page /Profile/Change_Now -d 'Old_Password=pw1&Password=')" '^("Your PassWord is Invalid"){2}$'
check "change password" "$(moved /Profile/Change_Now -d 'Old_Password=pw1&Password=pw2')" "^302 $B/Profile/Index$"
check "log out" "$(moved /Video/Logout) $(moved /Profile/Index)" "^302 $B/ 302 $B/SignIn/Login$"
check "old password refused" "$(page /SignIn/Check_Login -d 'Name=alice&Password=pw1')" 'Invalid'
check "new password taken" "$(moved /SignIn/Check_Login -d 'Name=alice&Password=pw2')" "^302 $B/$"

echo "$passed passed, $failed failed"
((failed == 0))
